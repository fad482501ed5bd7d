using System;

namespace DorteVan.HelperClasses
{
    /// <summary>
    /// One piece of a message token: an emoji code found at a position (with its picture and
    /// length), or the plain text between them. Sorting puts the pieces in text order.
    /// </summary>
    public class EmojiAnalysis : IComparable<EmojiAnalysis>
    {
        public int position;
        public int positionCapture;
        public string colorEmoji;
        public string text;
        public bool emoji;

        public EmojiAnalysis(int position, string text, bool emoji)
        {
            this.position = position;
            this.text = text;
            this.positionCapture = text.Length;
            this.emoji = emoji;
        }

        public EmojiAnalysis(int position, string colorEmoji, string text, int positionCapture, bool emoji)
        {
            this.position = position;
            this.colorEmoji = colorEmoji;
            this.text = text;
            this.positionCapture = positionCapture;
            this.emoji = emoji;
        }

        public int CompareTo(EmojiAnalysis other)
        {
            return other == null ? 1 : position.CompareTo(other.position);
        }
    }
}
