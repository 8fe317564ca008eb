/*
 * Plain data holder for one mail attachment: name, path and position.
 */
namespace Evberen.XO.Utility.Mail
{
    public class MailAttach
    {
        public string name;
        public string path;
        public int position;
    }
}
