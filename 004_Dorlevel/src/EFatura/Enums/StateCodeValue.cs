/*
 * Turns a StateCodeType value into a fixed upper-case Turkish status text. Values without a case
 * throw instead of yielding a blank.
 */
using System;

namespace EFatura.Enums {

    /// <summary>
    /// state code açıklamaları.
    /// </summary>
    public class StateCodeValue {

        /// <summary>
        /// state code alanındaki açıklamayı üretir.
        /// </summary>
        public static string GetStateDescription(StateCodeType stateCode) {
            // Each case returns a literal directly, so a member added to StateCodeType also needs
            // a case here, or GetStateDescription will throw for it.
            switch (stateCode) {
                case StateCodeType.stEnvelopeInQueu:
                    return "ZARF KUYRUGA EKLENDI";

                case StateCodeType.stEnvelopeInProcess:
                    return "ZARF ISLENIYOR";

                case StateCodeType.stNotZipFile:
                    return "ZIP DOSYASI DEGIL";

                case StateCodeType.stInvalidEnvelopeId:
                    return "ZARF ID UZUNLUGU GECERSIZ";

                // This text, like GECERSIZ_VERSIYON below, keeps an underscore in place of a
                // space, so it must be matched exactly as written.
                case StateCodeType.stEnvelopeCannotCopiedFromArchive:
                    return "ZARF ARSIVDEN_KOPYALANAMADI";

                case StateCodeType.stZipCannotOpen:
                    return "ZIP ACILAMADI";

                case StateCodeType.stMustContainZipFile:
                    return "ZIP BIR DOSYA ICERMELI";

                case StateCodeType.stIsNotXmlFile:
                    return "XML DOSYASI DEGIL";

                // This text ends with a trailing space, which any exact comparison against stored
                // descriptions has to include.
                case StateCodeType.stIdAndXmlFileNameMustBeSame:
                    return "ZARF ID VE XML DOSYASININ ADI AYNI OLMALI ";

                case StateCodeType.stDocumentCannotParse:
                    return "DOKUMAN AYRISTIRILAMADI";

                case StateCodeType.stEnvelopeIdNotFound:
                    return "ZARF ID YOK";

                case StateCodeType.stIdAndZipFileNameMustBeSame:
                    return "ZARF ID VE ZIP DOSYASI ADI AYNI OLMALI";

                case StateCodeType.stInvalidVersion:
                    return "GECERSIZ_VERSIYON";

                case StateCodeType.stSchematronError:
                    return "SCHEMATRON KONTROL SONUCU HATALI";

                case StateCodeType.stXmlSchemaError:
                    return "XML SEMA KONTROLUNDEN GECEMEDI";

                case StateCodeType.stSignOwnerCannotBeIdentified:
                    return "IMZA SAHIBI TCKN VKN ALINAMADI";

                case StateCodeType.stSignCannotSave:
                    return "IMZA KAYDEDILEMEDI";

                case StateCodeType.stAuthorizationError:
                    return "YETKI KONTROL EDILEMEDI";

                case StateCodeType.stSenderAuthorizationError:
                    return "GONDERICI BIRIM YETKISI YOK";

                case StateCodeType.stPostboxAuthorizationError:
                    return "POSTA KUTUSU YETKISI YOK";

                case StateCodeType.stSignAuthorizationError:
                    return "IMZA YETKISI KONTROL EDILEMEDI";

                case StateCodeType.stSignOwnerNotAuthorized:
                    return "IMZA SAHIBI YETKISIZ";

                case StateCodeType.stAddressError:
                    return "ADRES KONTROL EDILEMEDI";

                case StateCodeType.stAddressNotFound:
                    return "ADRES BULUNAMADI";

                case StateCodeType.stSystemResponseCannotBePrepared:
                    return "SISTEM YANITI HAZIRLANAMADI";

                // stSystemError and stSystemErrorOccured share the same text, so the description
                // alone cannot tell the two codes apart.
                case StateCodeType.stSystemError:
                    return "SISTEM HATASI";

                // This is also the code SendApplicationResponse in EFaturaServiceBase stamps on an
                // envelope before replying.
                case StateCodeType.stEnvelopeHandledSuccessfully:
                    return "ZARF BASARIYLA ISLENDI";

                case StateCodeType.stDocumentCannotSendToAddress:
                    return "DOKUMAN BULUNAN ADRESE GONDERILEMEDI";

                case StateCodeType.stSystemResponseNot:
                    return "HEDEFTEN SISTEM YANITI GELMEDI";

                case StateCodeType.stSystemResponseErrorFromDestination:
                    return "HEDEFTEN SISTEM YANITI BASARISIZ GELDI";

                case StateCodeType.stSuccessful:
                    return "BASARIYLA TAMAMLANDI";

                case StateCodeType.stMD5HashError:
                    return "OZET DEGERLER ESIT DEGIL";

                case StateCodeType.stExistingEnvelopeId:
                    return "ZARF ID SISTEMDE MEVCUT";

                case StateCodeType.stEnvolopeCouldNotBeArchived:
                    return "ZARF ARSIVE EKLENEMEDI";

                case StateCodeType.stEnvolpedCouldNotBeQueued:
                    return "ZARF KUYRUGA EKLENEMEDI";

                case StateCodeType.stEnvelopeIdCouldNotBeFound:
                    return "ZARF ID BULUNAMADI";

                case StateCodeType.stSystemErrorOccured:
                    return "SISTEM HATASI";

                case StateCodeType.stInvalidEnvelopeFileName:
                    return "GECERSIZ ZARF ADI";
                // Only this text uses Turkish dotted and accented letters; every other one is
                // plain ASCII, so this case alone depends on the encoding used to store or show
                // it.
                case StateCodeType.stBlackList:
                    return "KARA LİSTEDENİZ. PAKET GÖNDERMEYE VE SORGULAMAYA YETKİNİZ YOKTUR";
                default:
                    // Unmapped values raise a plain Exception with an English message; callers
                    // that must not fail need to catch it.
                    throw new Exception("State description cannot found.");
            }
        }
    }
}
