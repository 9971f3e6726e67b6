/*
 * Checks that TComboboxItem fills a ComboBox from an enum and maps the selection to and from enum
 * values.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using jalsaVo;
using Xunit;

namespace icDecLibAztec_Net.Tests
{
    public class TComboboxItemTests
    {
        // No member is 0, so default(Shade) stands for no item.
        public enum Shade { [Description("Light one")] Light = 1, Dark = 2 }

        [Fact]
        public void InitComboListsEveryValueByDescriptionOrName()
        {
            ComboBox C = new ComboBox();
            TComboboxItem<Shade>.InitCombo(C);
            // The Description attribute wins over the name, and the items follow the order of the
            // values.
            Assert.Equal(new[] { "Light one", "Dark" }, new[] { C.Items[0].ToString(), C.Items[1].ToString() });
            Assert.Equal(2, C.Items.Count);
            // With nothing selected, the read gives default(Shade), which no member uses.
            Assert.Equal(default(Shade), TComboboxItem<Shade>.GetComboIndex(C));
        }

        [Fact]
        public void TheSelectionIsSetAndReadAsAValue()
        {
            ComboBox C = new ComboBox();
            TComboboxItem<Shade>.InitCombo(C, Shade.Dark);
            Assert.Equal(1, C.SelectedIndex);
            TComboboxItem<Shade>.SetComboIndex(C, Shade.Light);
            Assert.Equal(Shade.Light, TComboboxItem<Shade>.GetComboIndex(C));
            // 7 is not a listed value, so the selection stays at Light.
            TComboboxItem<Shade>.SetComboIndex(C, (Shade)7);
            Assert.Equal(Shade.Light, TComboboxItem<Shade>.GetComboIndex(C));
        }

        [Fact]
        public void ATypeThatIsNotAnEnumIsRefused()
        {
            // Only enum types are accepted, so Int32 throws ArgumentException.
            Assert.Throws<ArgumentException>(() => TComboboxItem<Int32>.GetEnumDescription(5));
        }
    }
}
