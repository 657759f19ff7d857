// Stand-in for UnityObjects (Logo Objects), the Tiger ERP's COM library through which a plug-in
// logs in and posts data objects. Plain managed classes with the members AlvoDex calls: an account
// voucher (doARAPVoucher) is checked, numbered and kept in UnityApplication.Posted, so it can be
// read back. Field values are dynamic, as COM VARIANTs are. It does not write the ERP database, and
// it accepts no application key: LoginEx always refuses, Login opens the session.
using System.Collections.Generic;
using System.Linq;

namespace UnityObjects
{
    public enum DataObjectType
    {
        doARAPVoucher = 26
    }

    public class UnityApplication
    {
        public static readonly List<Data> Posted = new List<Data>();

        public bool LoggedIn { get; private set; }
        public int FirmNr { get; private set; }

        public bool LoginEx(string userName, string password, int firmNr, string applicationName) => false;

        public bool Login(string userName, string password, int firmNr, int periodNr)
        {
            LoggedIn = !string.IsNullOrEmpty(userName) && firmNr > 0;
            FirmNr = firmNr;
            return LoggedIn;
        }

        public Data NewDataObject(DataObjectType type) => new Data(this, type);
    }

    public class Data
    {
        private readonly UnityApplication _application;

        internal Data(UnityApplication application, DataObjectType type)
        {
            _application = application;
            Type = type;
        }

        public DataObjectType Type { get; }
        public Fields DataFields { get; private set; } = new Fields();
        public int ErrorCode { get; private set; }
        public string ErrorDesc { get; private set; } = "";
        public string DBErrorDesc { get; private set; } = "";
        public ValidateErrors ValidateErrors { get; } = new ValidateErrors();

        public void New() => DataFields = new Fields();

        /// <summary>
        /// Checks the voucher and keeps it under the next internal reference; NUMBER "~" takes the
        /// next voucher number. A voucher needs a type, an account and at least one line whose
        /// account is set; type 70 (credit card) also needs a bank account on each line.
        /// </summary>
        public bool Post()
        {
            ErrorCode = 0;
            ErrorDesc = DBErrorDesc = "";
            ValidateErrors.Clear();
            if (!_application.LoggedIn)
            {
                ErrorCode = 1;
                ErrorDesc = "Oturum açılmamış.";
                return false;
            }
            string type = DataFields.FieldByName("TYPE").Value?.ToString();
            var lines = DataFields.FieldByName("TRANSACTIONS").Lines;
            if (string.IsNullOrEmpty(type)) ValidateErrors.Add("Fiş türü boş.");
            if (string.IsNullOrEmpty((string)DataFields.FieldByName("ARP_CODE").Value)) ValidateErrors.Add("Cari hesap kodu boş.");
            if (lines.Count == 0) ValidateErrors.Add("Fişte satır yok.");
            for (int i = 0; i < lines.Count; i++)
            {
                if (string.IsNullOrEmpty((string)lines[i].FieldByName("ARP_CODE").Value)) ValidateErrors.Add($"{i + 1}. satırda cari hesap kodu boş.");
                if (type == "70" && string.IsNullOrEmpty((string)lines[i].FieldByName("BANKACC_CODE").Value)) ValidateErrors.Add($"{i + 1}. satırda banka hesap kodu boş.");
            }
            if (ValidateErrors.Count > 0)
                return false;
            lock (UnityApplication.Posted)
            {
                int reference = UnityApplication.Posted.Count + 1;
                DataFields.FieldByName("INTERNAL_REFERENCE").Value = reference;
                if ((string)DataFields.FieldByName("NUMBER").Value == "~")
                    DataFields.FieldByName("NUMBER").Value = reference.ToString("00000000");
                UnityApplication.Posted.Add(this);
            }
            return true;
        }
    }

    public class Fields
    {
        private readonly Dictionary<string, Field> _fields = new Dictionary<string, Field>();

        public Field FieldByName(string name)
        {
            if (!_fields.TryGetValue(name, out var field))
                _fields[name] = field = new Field();
            return field;
        }
    }

    public class Field
    {
        private Lines _lines;

        public dynamic Value { get; set; }
        public Lines Lines => _lines ?? (_lines = new Lines());
    }

    public class Lines
    {
        private readonly List<Fields> _lines = new List<Fields>();

        public int Count => _lines.Count;
        public Fields this[int index] => _lines[index];

        public bool AppendLine()
        {
            _lines.Add(new Fields());
            return true;
        }
    }

    public class ValidateErrors
    {
        private readonly List<ValidateError> _errors = new List<ValidateError>();

        public int Count => _errors.Count;
        public ValidateError this[int index] => _errors[index];
        internal void Add(string error) => _errors.Add(new ValidateError { Error = error });
        internal void Clear() => _errors.Clear();
    }

    public class ValidateError
    {
        public string Error { get; set; }
    }
}
