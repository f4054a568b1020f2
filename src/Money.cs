/*
 * Holds a mutable integer amount that is set at construction.
 */
namespace TORVAVIA
{
    public class Money
    {
        public Money(int value)
        {
            Value = value;
        }

        public int Value { get; set; }
    }
}
