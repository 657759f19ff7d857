/*
 * Carries one flat record of company details: the name, the accounting period bounds, an address
 * with coordinates, phone, email and website, and a single bank account with its currency, branch,
 * number and IBAN.
 */
using System;

namespace TalroVia.Models.DTOs
{
    public class CompanyInfoDTO
    {
        public string COMPANY_NAME { get; set; } 
        /// <summary>
        /// Both period bounds are non-nullable, so an unset value reads as DateTime.MinValue, not
        /// null.
        /// </summary>
        public DateTime COMPANY_PERIODINFO_START { get; set; }
        public DateTime COMPANY_PERIODINFO_END { get; set; } 
        public string ADDRESSES_DESCRIPTION { get; set; } 
        /// <summary>
        /// Latitude and longitude are held as text, so any numeric parsing is left to the reader.
        /// </summary>
        public string ADDRESSES_LATITUDE { get; set; } 
        public string ADDRESSES_LONGITUDE { get; set; } 
        public string PHONES_NUMBER { get; set; } 
        public string EMAIL { get; set; } 
        public string WEBSITE { get; set; } 
        public string BANKACCOUNTS_ID { get; set; } 
        public string BANKACCOUNTS_NAME { get; set; } 
        public string BANKACCOUNTS_DESCRIPTION { get; set; } 
        public string BANKACCOUNTS_TYPE { get; set; } 
        public string CURRENCY_NAME { get; set; } 
        public string CURRENCY_TYPE { get; set; } 
        public string CURRENCY_SIGN { get; set; } 
        public string BRANCH { get; set; } 
        public string NUMBER { get; set; } 
        public string IBAN { get; set; }  
    }
}
