/*
 * Reply-to name and address. The GestaoCrm flag used for selection comes from the ManagerType
 * base.
 */
namespace MidaZa.Domain.Models.Email
{
    public class ConfigSmtpReplyData : SystemManager.ManagerType
    {
        public string ReplyEmail { get; set; }
        public string ReplyName { get; set; }
    }
}
