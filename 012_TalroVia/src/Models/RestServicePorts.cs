/*
 * Maps rows of TBLRESTSERVICEPORTS, each holding a port number, a process id and a start time.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TalroVia.Models
{
    [Table("TBLRESTSERVICEPORTS")]
    public class RestServicePorts
    {
        /// <summary>
        /// ID is the row's primary key.
        /// </summary>
        [Key]
        [Column("ID")]
        public int ID { get; set; }
        
        [Column("USED_PORT")]
        public int USED_PORT { get; set; }
        

        [Column("PID")]
        public int PID { get; set; }

        [Column("STARTDATE")]
        public DateTime STARTDATE { get; set; }

    }
}
