/*
 * Plain public fields for one message: atts, date, from, id, subject and unread.
 */
namespace Evberen.XO.Utility.Mail
{
    using System;

    public class MailEnvelop
    {
        public int atts;
        public DateTime date;
        public string from;
        public string id;
        public string subject;
        public bool unread;
    }
}
