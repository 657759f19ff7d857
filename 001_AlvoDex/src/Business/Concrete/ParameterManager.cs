/*
 * Loads the lookup lists that an ERP parameter screen needs and returns each one as a JSON string
 * of value/label rows. The single method reads the app name and the user's firm number, then runs
 * four queries in turn through SqlOperationManager. It uses LG_ tables, or other tables when the
 * app name is DORLEVEL. On the DORLEVEL path it fills ReferenceCodes and DekontSerialCodes, where
 * the other path fills SpecialCodes and AuthCodes, so two of these model properties stay unset on
 * either path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlvoDex.Business.Abstract;
using AlvoDex.LogoApp.Models;
using AlvoDex.Model.LogoModel;
using AlvoDex.Services;
using Newtonsoft.Json;

namespace AlvoDex.Business.Concrete
{
    internal class ParameterManager : IParameterService
    {
        private ISqlOperationService sqlOperationService;
        /// <summary>
        /// Shared by every query in the method; it is recreated empty on each call, so all four
        /// queries run with no parameters.
        /// </summary>
        private Dictionary<string, object> Params;

        public ParameterManager()
        {
            this.sqlOperationService = new SqlOperationManager();
        }
        public ErpParameterSelectListModel selectErpParameterSelectList()
        {
            var model = new ErpParameterSelectListModel();
            Params = new Dictionary<string, object>();
            var appName = Logic.GetAppName();
            var userConfig = AppOperationServices.getUserInformation();
            // Pads the firm number to three digits, so firm 5 gives "005" and table names such as
            // LG_005_PROJECT.
            var firmNumber = userConfig.FirmNr.ToString("000");

            // Each label joins the code and the name, and ISNULL keeps a missing name from nulling
            // the whole label: CODE P1 with no NAME gives "P1 - ".
            String selectString = "select CODE as value, (CODE + ' - '+ ISNULL(NAME, '')) as label from  LG_" + firmNumber + "_PROJECT ";
            if (appName == "DORLEVEL")
            {
                selectString = "select PROJE_KODU as label, PROJE_KODU as value  from TBLPROJE";
            }
            var result = this.sqlOperationService.ExecuteQuery(selectString, Params);
            // Json.NET writes the DataTable as an array of row objects keyed by column alias, for
            // example [{"value":"P1","label":"P1 - "}].
            model.ProjectCodes = JsonConvert.SerializeObject(result);
            selectString = "select CODE as value, (CODE + ' - '+ ISNULL(DEFINITION_, '')) as label from  LG_SLSMAN";

            if (appName == "DORLEVEL")
            {
                selectString = "select PLASIYER_KODU as value, PLASIYER_KODU + ' - '+ ISNULL(dbo.TRK(PLASIYER_ACIKLAMA), '') as label from TBLCARIPLASIYER";
            }
            result = this.sqlOperationService.ExecuteQuery(selectString, Params);
            model.SalesmanCodes = JsonConvert.SerializeObject(result);
           

            selectString = "  select (SPECODE +' - '+ ISNULL(DEFINITION_, '')) as label, SPECODE as value from  LG_" + firmNumber + "_SPECODES where CODETYPE =1 and SPECODETYPE = " + 44;
            
            

            // On this path the LG_ query string built above is replaced, so only the DORLEVEL
            // query runs.
            if (appName == "DORLEVEL")
            {
                selectString = "select GRUP_KOD as value, GRUP_KOD +' - '+ ISNULL(dbo.TRK(GRUP_ISIM), '') label from TBLMUHAREF";
                result = this.sqlOperationService.ExecuteQuery(selectString, Params);
                model.ReferenceCodes = JsonConvert.SerializeObject(result);
            }
            else
            {
                result = this.sqlOperationService.ExecuteQuery(selectString, Params);
                model.SpecialCodes = JsonConvert.SerializeObject(result);
            }

            selectString = "  select (SPECODE +' - '+ ISNULL(DEFINITION_, '')) as label, SPECODE as value from  LG_" + firmNumber + "_SPECODES where CODETYPE =2 and SPECODETYPE = " + 44;

            if (appName == "DORLEVEL")
            {
                 selectString = "select SERI_NO as value, SERI_NO + ' - ' +ISNULL(dbo.TRK(ACIKLAMA), '')  label from TBLDEKSERI";
                 result = this.sqlOperationService.ExecuteQuery(selectString, Params);
                 model.DekontSerialCodes = JsonConvert.SerializeObject(result);
            }
            else
            {
                result = this.sqlOperationService.ExecuteQuery(selectString, Params);
                model.AuthCodes = JsonConvert.SerializeObject(result);
            }
            return model;
        }
    }
}
