/*
 * Holds reply-to entries split by their GestaoCrm flag and picks the entry that matches a given
 * flag.
 */
using System.Collections.Generic;
using System.Linq;
using MidaZa.Domain.Models.SystemManager;

namespace MidaZa.Domain.Models.Email
{
    public class ConfigSmtpReply
    {
        public IEnumerable<ConfigSmtpReplyData> ConfigSmtpReplyData { get; set; }

        public ConfigSmtpReplyData GetConfigSmtpReplyData(bool gestaoCrm)
        {
            // Returns the first match, or null when none matches. A null ConfigSmtpReplyData
            // sequence makes FirstOrDefault throw ArgumentNullException.
            return this.ConfigSmtpReplyData.FirstOrDefault(x => x.GestaoCrm == gestaoCrm);
        }
    }
}
