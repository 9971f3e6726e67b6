/*
 * Fills the public quality record from the native per-symbol record, one field at a time, so
 * callers can read measures and grades without touching unsafe memory.
 */
using System;

namespace icDecLibAztec_Net
{
    public partial struct TAZ_Quality
    {
        /// <summary>
        /// Copies the quality figures out of the native record; null gives all of them 0.
        /// </summary>
        internal unsafe TAZ_Quality(icAztecPro.TAztec_Info_Internal* Info)
        {
            // Zeroing every field first satisfies struct definite assignment and gives the
            // all-zero record that a null pointer returns.
            this = new TAZ_Quality();
            if (Info == null)
                return;
            symbol_contrast = Info->sc;
            axial_nonuniformity = Info->an;
            grid_nonuniformity = Info->gn;
            unused_error_correction = Info->uec;
            symbol_contrast_grade = Info->scG;
            axial_nonuniformity_grade = Info->anG;
            grid_nonuniformity_grade = Info->gnG;
            unused_error_correction_grade = Info->uecG;
            modulation_grade = Info->modG;
            fixed_pattern_damage_grade = Info->fpdG;
            decode_grade = Info->deG;
            overall_grade = Info->scanG;
        }
    }
}
