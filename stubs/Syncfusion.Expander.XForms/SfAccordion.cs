// Stand-in for Syncfusion's SfAccordion and AccordionItem (Syncfusion.Expander.XForms): a view holding its items, each
// a header view and a content view; all inherit the accordion's BindingContext, so the views inside can be read and
// tapped. Nothing draws.
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Syncfusion.XForms.Accordion
{
    public enum ExpandMode
    {
        Single,
        Multiple,
    }

    [ContentProperty(nameof(Items))]
    public class SfAccordion : View
    {
        public SfAccordion()
        {
            Items.CollectionChanged += (s, e) =>
            {
                foreach (AccordionItem item in e.NewItems ?? new AccordionItem[0])
                {
                    item.Parent = this;
                }
            };
        }

        public ObservableCollection<AccordionItem> Items { get; } = new ObservableCollection<AccordionItem>();

        /// <summary>
        /// ExpandMode is only stored here; Syncfusion's accordion uses it to decide whether
        /// expanding one item collapses the others.
        /// </summary>
        public ExpandMode ExpandMode { get; set; }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var item in Items)
            {
                SetInheritedBindingContext(item, BindingContext);
            }
        }
    }

    public class AccordionItem : Element
    {
        public static readonly BindableProperty HeaderBackgroundColorProperty =
            BindableProperty.Create(nameof(HeaderBackgroundColor), typeof(Color), typeof(AccordionItem), Color.Default);

        View header, content;

        public Color HeaderBackgroundColor
        {
            get => (Color)GetValue(HeaderBackgroundColorProperty);
            set => SetValue(HeaderBackgroundColorProperty, value);
        }

        public View Header
        {
            get => header;
            set => header = Adopt(value);
        }

        public View Content
        {
            get => content;
            set => content = Adopt(value);
        }

        View Adopt(View view)
        {
            if (view != null)
            {
                view.Parent = this;
            }
            return view;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var view in new[] { header, content })
            {
                if (view != null)
                {
                    SetInheritedBindingContext(view, BindingContext);
                }
            }
        }
    }
}
