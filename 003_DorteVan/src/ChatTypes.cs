namespace DorteVan
{
    /// <summary>
    /// Conversation kinds the chat screen compares conversation.type with, by name.
    /// </summary>
    public enum MessageType { outlookchat }

    public enum EnumChatType { groupchat }
}
