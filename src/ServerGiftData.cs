/*
 * A server-wide gift: its row id, the message in the player's language, its start date and items.
 */
using System;
using System.Collections.Generic;

public class ServerGiftData
{
    public string id;

    public string message;

    public DateTime giftDate;

    public List<GiftData> giftDataList;
}
