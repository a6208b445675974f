using System.Net;
using System.Text.RegularExpressions;
using Rendazo.DalraNex.Services.PocoEntities;

namespace Rendazo.DalraNex.Services.Classes
{
    public static class InfoClipboardHelper
    {
        /// <summary>Puts the message's text on the clipboard as plain text, without its HTML; nothing for no message.</summary>
        public static void CopyToClipboard(Info info)
        {
            if (info?.MessageText == null)
            {
                return;
            }
            string text = WebUtility.HtmlDecode(Regex.Replace(info.MessageText, "<[^>]*>", string.Empty));
            System.Windows.Clipboard.SetText(text);
        }
    }
}
