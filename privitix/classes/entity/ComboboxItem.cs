/*
 * Pairs a display text with an arbitrary value for list controls, which show the item through
 * ToString, so ToString returns Text.
 */
namespace privitix.classes.entity
{
    public class ComboboxItem
    {

        public string Text { get; set; }
        public object Value { get; set; }

        public override string ToString()
        {
            return Text;
        }

        public ComboboxItem() { }

        public ComboboxItem(object Value, string Text)
        {
            this.Text = Text;
            this.Value = Value;
        }
    }
}
