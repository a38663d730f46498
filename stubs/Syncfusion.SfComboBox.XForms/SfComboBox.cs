// Stand-in for Syncfusion's SfComboBox (Syncfusion.SfComboBox.XForms): a view keeping its source list and selection.
// Setting SelectedIndex selects that item of ComboBoxSource (SelectedItem, SelectedValue) and raises SelectionChanged;
// an index outside the source is ignored and a new source clears the selection. Nothing draws.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.XForms.ComboBox
{
    public enum MultiSelectMode
    {
        None,
        Tokens,
    }

    public class SfComboBox : View
    {
        public static readonly BindableProperty ComboBoxSourceProperty =
            BindableProperty.Create(nameof(ComboBoxSource), typeof(IEnumerable), typeof(SfComboBox), null,
                propertyChanged: (b, o, n) => ((SfComboBox)b).ClearSelection());
        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(SfComboBox), -1,
                coerceValue: (b, v) => (int)v >= -1 && (int)v < ((SfComboBox)b).Items.Count ? v : ((SfComboBox)b).SelectedIndex,
                propertyChanged: (b, o, n) => ((SfComboBox)b).OnSelected());
        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(SfComboBox), Color.Default);

        public IEnumerable ComboBoxSource
        {
            get => (IEnumerable)GetValue(ComboBoxSourceProperty);
            set => SetValue(ComboBoxSourceProperty, value);
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public object SelectedItem { get; private set; }

        public object SelectedValue { get; private set; }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public string FontFamily { get; set; }

        public string DropDownItemFontFamily { get; set; }

        /// <summary>
        /// IsEditableMode and MultiSelectMode are only stored here: no text can be typed and at
        /// most one item is ever selected, whatever Syncfusion's combo box would allow with them.
        /// </summary>
        public bool IsEditableMode { get; set; }

        public MultiSelectMode MultiSelectMode { get; set; }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        bool clearing;

        IList Items => ComboBoxSource?.Cast<object>().ToList() ?? new List<object>();

        void ClearSelection()
        {
            clearing = true;
            SelectedIndex = -1;
            clearing = false;
            SelectedItem = SelectedValue = null;
        }

        void OnSelected()
        {
            SelectedItem = SelectedValue = SelectedIndex < 0 ? null : Items[SelectedIndex];
            if (!clearing)
            {
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs { Value = SelectedItem });
            }
        }
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public object Value { get; set; }
    }
}
