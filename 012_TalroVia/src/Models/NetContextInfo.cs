/*
 * Holds the server-side context of a logged-in user: ids, database name, program, login date,
 * language, flags and session JSON. OAuthItem fetches one through
 * RestServiceManager.GetNetContextInfo and hands it to BaseRepository.
 */
namespace TalroVia.Models
{
    using System;

    public class NetContextInfo
    {
        public int UserId { get; set; }
        public int BranchId { get; set; }
        public string UserName { get; set; }
        public string DbName { get; set; }
        public long BasisClassHandle { get; set; }
        /// <summary>
        /// Valid is computed, not stored: true only when BasisClassHandle is above zero, so a
        /// handle of 0 or below counts as no session.
        /// </summary>
        public Boolean Valid { get { return BasisClassHandle > 0; } }
        public string WebSocketSessionID { get; set; }
        public int PID { get; set; }
        public DorlevelProgram DorlevelProgramId { get; set; }
        public DateTime LoginDate { get; set; }
        public int DorlevelUserId { get; set; }
        public int Dorlevel_UserGrp { get; set; }
        public int IsletmeKodu { get; set; }
        public int CariKulTipi { get; set; }
        public string Log_Tutulacak { get; set; }
        public int MuhKulTip { get; set; }
        public Boolean WorkPlaceVarMi { get; set; }
        public string IleriGuvenlikSistemi { get; set; }
        public int LanguageId { get; set; }
        public Boolean Merkezmi { get; set; }
        public Boolean EsnekYapVarMi { get; set; }
        public string NetKey { get; set; }
        public string NetSessionInfoJson { get; set; }
    }
}
