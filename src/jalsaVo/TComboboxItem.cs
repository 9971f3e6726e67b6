/*
 * Wraps one enum value as a ComboBox item whose shown text is the value's Description attribute,
 * or its name if there is none. Static helpers fill a ComboBox with every value of the enum, read
 * the value of the selected item, and select the item that holds a given value. InitCombo with a
 * default value clears and fills the box first, then selects.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using System.ComponentModel;

namespace jalsaVo
{
    public class TComboboxItem<T>
    {
        public string Text { get { return FText; } }
        public T Tag { get { return FTag; } }

        /// <summary>
        /// ComboBox shows items through ToString, so this is the visible label.
        /// </summary>
        public override string ToString()
        {
            return FText;
        }

        private string FText = "";
        private T FTag = default(T);
        public TComboboxItem(T aTag)
        {
            FTag = aTag;
            // The label is worked out once here and not refreshed later.
            FText = TComboboxItem<T>.GetEnumDescription(FTag);
        }

        /// <summary>
        /// Throws ArgumentException when T is not an enum. Otherwise it returns the first
        /// DescriptionAttribute text on the member named by the value, and falls back to that name
        /// when no such member or attribute exists.
        /// </summary>
        public static string GetEnumDescription(T aTag)
        {
            Type type = typeof(T);
            string name = aTag.ToString();
            if (!type.IsEnum)
            {
                throw new ArgumentException("Параметр должен быть типа Enum", "TComboBoxItem.GetEnumDescription");
            }
            foreach (MemberInfo info in type.GetMember(name))
            {
                if (info.IsDefined(typeof(DescriptionAttribute), false))
                {
                    object[] attributes = info.GetCustomAttributes(typeof(DescriptionAttribute), false);
                    foreach (object att_obj in attributes)
                    {
                        DescriptionAttribute att = att_obj as DescriptionAttribute;
                        if (att != null)
                        {
                            return att.Description;
                        }
                    }
                }
            }
            return name;
        }

        /// <summary>
        /// Returns default(T) when nothing is selected or the item is another type. For an enum
        /// that is the zero value, which may look the same as a real member.
        /// </summary>
        public static T GetComboIndex(ComboBox C)
        {
            if (C.SelectedIndex >= 0)
            if (C.Items[C.SelectedIndex] is TComboboxItem<T>)
            {
                return (C.Items[C.SelectedIndex] as TComboboxItem<T>).Tag;
            }
            return default(T);
        }
        /// <summary>
        /// Selects the first item whose Tag equals Default. If none matches, the current selection
        /// is left unchanged.
        /// </summary>
        public static void SetComboIndex(ComboBox C, T Default)
        {
            for (int i = 0; i < C.Items.Count; i++)
            {
                if (C.Items[i] is TComboboxItem<T>)
                {
                    if ((C.Items[i] as TComboboxItem<T>).Tag.Equals(Default))
                    {
                        C.SelectedIndex = i; return;
                    }
                }
            }
        }
        public static void InitCombo(ComboBox C)
        {
            C.Items.Clear();
            // Every value is added in the order Enum.GetValues returns them. The cast throws if T
            // is not an enum.
            T[] all = (T[])Enum.GetValues(typeof(T));
            foreach (T e in all)
            {
                C.Items.Add(new TComboboxItem<T>(e));
            }
        }
        public static void InitCombo(ComboBox C, T Default)
        {
            TComboboxItem<T>.InitCombo(C);
            TComboboxItem<T>.SetComboIndex(C, Default);
        }
    }
}
