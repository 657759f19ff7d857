namespace EFatura.Enums {

    /// <summary>
    /// GİB zarf durum kodları (1000-1300) ve gönderim servisinin hata kodları (2000-2007).
    /// Sayısal değeri TBLEFATZARF.DURUM alanına yazılır.
    /// </summary>
    public enum StateCodeType : short {
        stEnvelopeInQueu = 1000,
        stEnvelopeInProcess = 1100,
        stNotZipFile = 1110,
        stInvalidEnvelopeId = 1111,
        stEnvelopeCannotCopiedFromArchive = 1120,
        stZipCannotOpen = 1130,
        stMustContainZipFile = 1131,
        stIsNotXmlFile = 1132,
        stIdAndXmlFileNameMustBeSame = 1133,
        stDocumentCannotParse = 1140,
        stEnvelopeIdNotFound = 1141,
        stIdAndZipFileNameMustBeSame = 1142,
        stInvalidVersion = 1143,
        stSchematronError = 1150,
        stXmlSchemaError = 1160,
        stSignOwnerCannotBeIdentified = 1161,
        stSignCannotSave = 1162,
        stAuthorizationError = 1170,
        stSenderAuthorizationError = 1171,
        stPostboxAuthorizationError = 1172,
        stSignAuthorizationError = 1175,
        stSignOwnerNotAuthorized = 1176,
        stAddressError = 1180,
        stAddressNotFound = 1181,
        stSystemResponseCannotBePrepared = 1190,
        stSystemError = 1195,
        stEnvelopeHandledSuccessfully = 1200,
        stDocumentCannotSendToAddress = 1210,
        stSystemResponseNot = 1220,
        stSystemResponseErrorFromDestination = 1230,
        stSuccessful = 1300,
        stMD5HashError = 2000,
        stExistingEnvelopeId = 2001,
        stEnvolopeCouldNotBeArchived = 2002,
        stEnvolpedCouldNotBeQueued = 2003,
        stEnvelopeIdCouldNotBeFound = 2004,
        stSystemErrorOccured = 2005,
        stInvalidEnvelopeFileName = 2006,
        stBlackList = 2007
    }
}
