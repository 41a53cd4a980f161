/*
 * Matching UI event carrying a player entry number and a chat index.
 */
using System;
public interface IMatchingUIEvent
{
    Action<int /*playerEntryNum*/, int /*chatIndex*/> OnChatReceived { get; set; } 
}
