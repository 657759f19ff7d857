/*
 * Holds trace configuration: level, auto-flush, console and file output, log path, and file size
 * and count limits. Each property has an NSetting attribute that records its serialized key,
 * category, description and display name, and for some a default given as text. The constructor
 * assigns the values an object starts with.
 */
using Dorlevel.Framework.Diagnostics.Tracing;

namespace Dorlevel.Framework.Settings
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public abstract class NSettingsBase
    {
        /// <summary>
        /// Abstract, with no members, and only constructible by derived classes. It gives settings
        /// types a common base.
        /// </summary>
        protected NSettingsBase() { }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class NTraceSettings : NSettingsBase
    {
        private NTraceLevel traceLevel;

        /// <summary>
        /// Starts as NTraceLevel.Error through the constructor; the attribute gives no
        /// DefaultValue.
        /// </summary>
        [NSetting(NSettingType.Default, Category = "İzleme", Description = "İzleme detayının ne seviyede yapılacağını belirtir.", SerializeName = "ntrace.level", DisplayName = "İzleme Detayı")]
        public NTraceLevel TraceLevel
        {
            get { return this.traceLevel; }
            set { this.traceLevel = value; }
        }

        private bool autoFlush;

        /// <summary>
        /// The attribute default "true" matches the constructor's value.
        /// </summary>
        [NSetting(NSettingType.Default, Category = "İzleme", Description = "Otomatik Temizleme", SerializeName = "ntrace.autoflush", DisplayName = "Otomatik Temizleme", DefaultValue = "true")]
        public bool AutoFlush
        {
            get { return this.autoFlush; }
            set { this.autoFlush = value; }
        }

        private bool enableConsoleLog;

        /// <summary>
        /// Neither the attribute nor the constructor sets a value, so this starts as false.
        /// </summary>
        [NSetting(NSettingType.Default, Category = "İzleme", Description = "Konsol izlemeyi aktif/pasif hale getirir.", SerializeName = "ntrace.enableconsolelog", DisplayName = "Konsoldan İzleme")]
        public bool EnableConsoleLog
        {
            get { return this.enableConsoleLog; }
            set { this.enableConsoleLog = value; }
        }

        private bool enableFileLog;

        /// <summary>
        /// Like EnableConsoleLog, this starts as false.
        /// </summary>
        [NSetting(NSettingType.Default, Category = "İzleme", Description = "Dosya izlemeyi aktif/pasif hale getirir.", SerializeName = "ntrace.enablefilelog", DisplayName = "Dosyadan İzleme")]
        public bool EnableFileLog
        {
            get { return this.enableFileLog; }
            set { this.enableFileLog = value; }
        }

        private string fileLogPath;

        /// <summary>
        /// The only property marked Visible = false. Its constructor default is the relative path
        /// Log\Log.
        /// </summary>
        [NSetting(NSettingType.Default, Category = "İzleme", Description = "Log dosya yolu", SerializeName = "ntrace.logfilepath", DisplayName = "Dosya Yolu", Visible = false)]
        public string FileLogPath
        {
            get { return this.fileLogPath; }
            set { this.fileLogPath = value; }
        }

        private int fileMaxSize;

        /// <summary>
        /// The attribute default "10" matches the constructor.
        /// </summary>
        [NSetting(NSettingType.Default, Category = "İzleme", Description = "Maksimum dosya boyutu", SerializeName = "ntrace.filemaxsize", DisplayName = "Maks. Dosya Boyutu", DefaultValue = "10")]
        public int FileMaxSize
        {
            get { return this.fileMaxSize; }
            set { this.fileMaxSize = value; }
        }

        private int fileMaxCount;

        /// <summary>
        /// The attribute default "10" matches the constructor.
        /// </summary>
        [NSetting(NSettingType.Default, Category = "İzleme", Description = "Maksimum dosya sayısı", SerializeName = "ntrace.filemaxcount", DisplayName = "Maks. Dosya Sayısı", DefaultValue = "10")]
        public int FileMaxCount
        {
            get { return this.fileMaxCount; }
            set { this.fileMaxCount = value; }
        }

        /// <summary>
        /// Sets the level, path, flush and file limits. Both enable flags stay false.
        /// </summary>
        public NTraceSettings()
        {
            TraceLevel = NTraceLevel.Error;
            FileLogPath = @"Log\Log";
            AutoFlush = true;
            FileMaxSize = 10;
            FileMaxCount = 10;
        }
    }
}
