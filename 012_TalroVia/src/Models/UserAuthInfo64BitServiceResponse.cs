/*
 * Gives create, read, update and delete rights with the module and program given as numbers.
 */
namespace TalroVia.Models
{
    public class UserAuthInfo64BitServiceResponse
    {
        public int ModuleNo { get; set; }
        public int ProgramNo { get; set; }
        public bool Create { get; set; }
        public bool Read { get; set; }
        public bool Update { get; set; }
        public bool Delete { get; set; }
    }
}
