/*
 * Serializable mail record with sender and destination ids, text fields, expiration and current
 * dates, and one Attachment that is also kept as a JSON string. The nested enums name the message
 * kinds and the reward kinds an attachment can carry.
 */
using System;

[Serializable()]
public class EmailsS : BaseC
{
    [Serializable()]
    public class Attachment
    {
        public AttachmentType type;

        /// <summary>
        /// Its meaning depends on type, as the inline notes say.
        /// </summary>
        public Int32 attachmentId; // Generic property : itemId
        public Int32 count; // Generic property : count, level ...
        public String other; // For other attachment type, or other properties (attachment2, attachment3 ...)
    }

    public enum MessageType
    {
        FriendInvitation,
        FriendMessage, 
        FriendGift,
        Gift,
        AdminMessage,
        Duel,
        InvitationAccepted,
        InventoryFull
    }

    /// <summary>
    /// Members carry explicit numbers that are not in declaration order (Money is 0, Gems is 4,
    /// Spirit is 100), so the integer value, not the position, identifies each kind.
    /// </summary>
    public enum AttachmentType
    {
        Gems = 4,

        Money = 0,
        BattleMoney = 1,

        Weapon = 12,
        Shield = 13,
        Spirit = 100,
        Player = 200,

        Energy = 2,

        Chest = 9,

        None = 15,

        PassiveBonus = 6,
        SpiritRune = 3,

        JinraiPerchemin = 5,

        ForgeScrap = 16,
        Runes = 20
    }

    /// <summary>
    /// Declared as a plain Int32 rather than MessageType, so no enum typing applies to it.
    /// </summary>
    public Int32 type;

    public Int32 senderId;

    public Int32 destinationId;

    public String subject;

    public String message;

    public String link;

    public DateTime expiration;

    public DateTime currentDate;

    public Attachment attachment;

    /// <summary>
    /// A text form of the attachment; nothing in this class keeps it in step with the attachment
    /// field.
    /// </summary>
    public String attachmentJson;
}
