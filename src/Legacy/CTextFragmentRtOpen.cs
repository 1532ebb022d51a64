/*
 * Holds a text fragment set once in the constructor and returned unchanged as Value.
 */
using ER.Shared.Html;

namespace Legacy
{
	class CTextFragmentRtOpen : ITextFragment
    {
        public CTextFragmentRtOpen(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }
    }
}
