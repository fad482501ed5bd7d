using System;

namespace DorteVan
{
    /// <summary>
    /// The emoji picked on the emoji board (empty when the board was only clicked).
    /// </summary>
    public class EmojiSelectedEventArgs : EventArgs
    {
        public string EmojiSelectedMessage { get; set; }
    }
}
