/*
 * Loads one firm profile, with the given user's details and the period's local currency, into a
 * CapiFirm model through a single joined query. The constructor only stores the keys. Select opens
 * its own connection, maps the returned row and builds a one-line address. On failure it logs the
 * exception with the SQL text and key values, shows it in a message box and rethrows, so callers
 * such as a lazily cached property still see the error.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using AlvoDex.Business.Concrete;
using AlvoDex.Helper;
using AlvoDex.Tiger.Model;

namespace AlvoDex.Tiger.Db
{
    public class Capifirm
    {
        private string _connectionString;
        private short _firmNr;
        private byte _periodNr;
        private string _TermNr;

        public Capifirm(string connectionString, short firmNr, byte periodNr, string TermNr)
        {
            _connectionString = connectionString;
            _firmNr = firmNr;
            _periodNr = periodNr;
            _TermNr = TermNr;
        }
        public CapiFirm Select()
        {
            // With no matching row, this model is returned with its default values. With several
            // rows, the last one read wins.
            var capiFirm = new CapiFirm();
            string query = "";
            try
            {
                using (var connection = new SqlConnection(_connectionString))
                {
                    connection.Open();
                    var firmInfo = $@"SELECT  OFFICALTITLE, ROAD, STREET, DOORNR,ZIPCODE, DISTRICT, CITY, TAXOFF, PHONE1, FAX, PROFILEID, 
L_CAPIFIRM.NAME, L_CAPIFIRM.EMPLOYERIDTCNO, L_CAPIFIRM.TITLE, L_CAPIFIRM.LOCALCTYP, L_CAPIFIRM.TAXNR, L_CAPIFIRM.OFFICALTITLE, 
L_CAPIPERIOD.PERLOCALCTYPE, ACCEPTEINV, USEEARCHIVE, FIRMTYPE, L_CAPIUSER.LOGICALREF, L_CAPIUSER.EMAILA,
L_CAPIUSER.KEY_MD5, L_CAPIUSER.USERNAME, L_CAPIUSER.USERSURNAME,L_CAPIUSER.PHONENO
FROM L_CAPIFIRM
JOIN L_CAPIUSER ON L_CAPIUSER.NR = @termNr 
JOIN L_CAPIPERIOD ON L_CAPIPERIOD.FIRMNR = L_CAPIFIRM.NR 
WHERE L_CAPIPERIOD.NR = @periodNr AND L_CAPIFIRM.NR = @firmNr";

                    using (var cmd = new SqlCommand(firmInfo, connection))
                    {
                        cmd.Parameters.AddWithValue("firmNr", _firmNr);
                        cmd.Parameters.AddWithValue("periodNr", _periodNr);
                        // termNr is matched against L_CAPIUSER.NR, so it selects the user row.
                        // Logic passes the user number here.
                        cmd.Parameters.AddWithValue("termNr", _TermNr);

                        // The text is captured before execution so the catch can log it. A failure
                        // while opening the connection logs an empty query.
                        query = cmd.CommandText;

                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // Direct string and int casts throw InvalidCastException on NULL
                                // columns, which the catch logs and rethrows. Optional columns go
                                // through ToNullableString instead.
                                capiFirm.Name = (string)reader["NAME"];
                                capiFirm.Title = (string)reader["TITLE"];
                                capiFirm.LocalCurrencyId = reader["PERLOCALCTYPE"] != DBNull.Value ? Convert.ToByte(reader["PERLOCALCTYPE"]) : (byte)0;
                                capiFirm.LocalCType = reader["LOCALCTYP"] != DBNull.Value ? Convert.ToByte(reader["LOCALCTYP"]) : (byte)0;
                                capiFirm.FirmShortName = (string)reader["OFFICALTITLE"];
                                capiFirm.AcceptEInvoice = reader["ACCEPTEINV"] != DBNull.Value && Convert.ToBoolean(reader["ACCEPTEINV"]);
                                capiFirm.UseEArchive = reader["USEEARCHIVE"] != DBNull.Value && Convert.ToBoolean(reader["USEEARCHIVE"]);
                                capiFirm.UserEmail = reader["EMAILA"].ToNullableString();
                                capiFirm.UserKeyMd5 = (string)reader["KEY_MD5"];
                                capiFirm.UserLogicalRef = (int)reader["LOGICALREF"];
                                capiFirm.UserName = (string)reader["USERNAME"];
                                capiFirm.UserSurname = reader["USERSURNAME"].ToNullableString();
                                capiFirm.UserPhone = reader["PHONENO"].ToNullableString();
                                capiFirm.FirmType = reader["FIRMTYPE"] != DBNull.Value ? Convert.ToInt32(reader["FIRMTYPE"]) : -1;
                                capiFirm.District = reader["DISTRICT"].ToNullableString();
                                capiFirm.TaxOffice = reader["TAXOFF"].ToNullableString();
                                capiFirm.WebAddress = reader["PROFILEID"].ToNullableString();
                                capiFirm.Fax = reader["FAX"].ToNullableString();
                                capiFirm.City = reader["CITY"].ToNullableString();
                                var road = reader["ROAD"].ToNullableString();
                                var street = reader["STREET"].ToNullableString();
                                var doorNr = reader["DOORNR"].ToNullableString();
                                var zipCode = reader["ZIPCODE"].ToNullableString();

                                // Labels are added only to non-empty parts, but the separating
                                // spaces are always kept. For example, road Ata, empty street,
                                // door 5 and zip 34000 give "Ata sokak  No:5 34000" with two
                                // spaces.
                                road = road.Length > 0 ? road + " sokak" : "";
                                street = street.Length > 0 ? street + " cadde" : "";
                                doorNr = doorNr.Length > 0 ? "No:" + doorNr : "";
                                capiFirm.Address = $"{road} {street} {doorNr} {zipCode}";

                                // FirmType 0 takes EMPLOYERIDTCNO. Anything else, including the -1
                                // stored for NULL, takes TAXNR.
                                capiFirm.TaxNumber = capiFirm.FirmType == 0 ? (string)reader["EMPLOYERIDTCNO"] : (string)reader["TAXNR"];
                            }
                        }
                    }
                    return capiFirm;
                }
            }
            catch (System.Exception ex)
            {
                LoggerManager.ErrorLog(ex.ToString() + $"  Sql Query = {query}    this._firmNr = {_firmNr}   this._periodNr = {_periodNr}   this._TermNr = {_TermNr}", null);
                MessageBox.Show(ex.ToString());
                throw;
            }
        }
    }
}
