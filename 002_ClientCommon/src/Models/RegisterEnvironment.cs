/*
 * Two flags: whether to register, and whether the homologation environment applies.
 */
namespace Client.Common.Models
{
    public class RegisterEnvironment
    {
        public bool Register { get; set; }
        public bool HomologationEnvironment { get; set; }
    }
}
