using System;

namespace AlvoDex.Shared.Enums
{
    public enum ConfigTypes
    {
        restapiversion = 0, //API Version
        settings = 1, //Mükerrer Hareketleri önlemek için gbyt id tutan tablo
        user = 2, //Dorlevel kullanıcısı user bilgisi
        connection = 3, // Netsi ileti.dat connection bilgisi
        appInfo = 4, // KEY/VALUE şeklinde uygulamanın kritik bilgilerini tutan 
        userRights = 5, // Kullanıcı Uygulama Bilgileri
        appCounter = 6, // Uygulama Calisma Miktari
        appActiveUserCount = 7, // Uygulama kullanici sayisi
        theme = 8 // Dorlevel theme bilgisi
    }
}
