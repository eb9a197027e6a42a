using System;
using System.Globalization;
using Fenranor.Infrastructure.Exceptions;

namespace Fenranor.Infrastructure.Utils
{
    /// <summary>
    /// Holds one server timestamp fixed at Initialize. Now returns that stored value, which does
    /// not advance with local time.
    /// </summary>
    public static class ServerDateTime
    {
        /// <summary>
        /// 伺服器時間
        /// </summary>
        private static DateTime _serverDateTime;

        /// <summary>
        /// 初始化，第一次必須進行初始化，除非第一次接收後端回傳訊息為South的session斷線
        /// </summary>
        private static bool _isActive;

        /// <summary>
        /// 伺服器回傳日期格式規範
        /// </summary>
        public static string TimestampFormat = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// 初始化伺服器時間
        /// </summary>
        /// <param name="serverDate">伺服器時間</param>
        public static void Initialize(string serverDate)
        {
            // Parsing happens before _isActive is set, so a malformed string throws
            // FormatException and leaves the earlier state unchanged.
            _serverDateTime = Parse(serverDate);
            _isActive = true;
        }

        /// <summary>
        /// 確認是否初始化
        /// </summary>
        /// <exception cref="ServerDateTimeException">尚未執行初始化函式 ServerDateTime.Initialize</exception>
        private static void Validate()
        {
            if (_isActive == false) throw new ServerDateTimeException("尚未執行初始化函式 Initialize");
        }

        /// <summary>
        /// 依照格式轉換資料，格式需與伺服器回傳資料格式相同
        /// </summary>
        /// <param name="dateFormat">日期格式，須與伺服器回傳格式相同</param>
        /// <returns>DateTime類別</returns>
        public static DateTime DateTimeParse(string dateFormat)
        {
            Validate();
            // The argument is a timestamp string in TimestampFormat, not a format pattern.
            return Parse(dateFormat);
        }

        /// <summary>
        /// 計算兩者之間差多久
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public static TimeSpan Subtract(DateTime dateTime)
        {
            Validate();
            // The result is positive when dateTime is earlier than the stored server time.
            return _serverDateTime.Subtract(dateTime);
        }

        /// <summary>
        /// 計算兩者之間差多久
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public static TimeSpan Subtract(string dateTime)
        {
            // Parsing runs before Validate here, so a bad string raises a parse error even before
            // initialization.
            return Subtract(Parse(dateTime));
        }

        /// <summary>
        /// 是否為同一天
        /// </summary>
        /// <param name="dateTime">今天</param>
        /// <returns>若為同一天則為true</returns>
        public static bool IsToday(DateTime dateTime)
        {
            Validate();
            // Compares calendar dates only; the time of day and DateTimeKind are ignored.
            return _serverDateTime.Date.Equals(dateTime.Date);
        }

        /// <summary>
        /// 是否為同一天
        /// </summary>
        /// <param name="dateTime">今天</param>
        /// <returns>若為同一天則為true</returns>
        public static bool IsToday(string dateTime)
        {
            return IsToday(Parse(dateTime));
        }

        /// <summary>
        /// 是否為前一天
        /// </summary>
        /// <param name="dateTime">需比較的時間</param>
        /// <returns>若為前一天，則結果 == -1</returns>
        public static bool IsYesterday(DateTime dateTime)
        {
            Validate();
            // Whole-day difference of the dates, so any time on the previous calendar day gives
            // -1.
            return (dateTime.Date - _serverDateTime.Date).Days == -1;
        }

        /// <summary>
        /// 是否為前一天
        /// </summary>
        /// <param name="dateTime">需比較的時間</param>
        /// <returns>若為前一天，則結果 == -1</returns>
        public static bool IsYesterday(string dateTime)
        {
            Validate();
            return IsYesterday(Parse(dateTime));
        }

        /// <summary>
        /// 是否為後一天
        /// </summary>
        /// <param name="dateTime">需比較的時間</param>
        /// <returns>若為後一天，則結果 == 1</returns>
        public static bool IsTomorrow(DateTime dateTime)
        {
            Validate();
            return (dateTime.Date - _serverDateTime.Date).Days == 1;
        }

        /// <summary>
        /// 是否為後一天
        /// </summary>
        /// <param name="dateTime">需比較的時間</param>
        /// <returns>若為後一天，則結果 == 1</returns>
        public static bool IsTomorrow(string dateTime)
        {
            Validate();
            return IsTomorrow(Parse(dateTime));
        }

        /// <summary>
        /// 取得現在時間
        /// </summary>
        /// <returns></returns>
        public static DateTime Now()
        {
            Validate();
            return _serverDateTime;
        }

        public static string TimestampStringFormat()
        {
            // Month-first with an unpadded month, unlike TimestampFormat, so Parse will not accept
            // this output.
            return Now().ToString("M-dd-yyyy HH:mm:ss", CultureInfo.InvariantCulture);
        }

        #region Private

        /// <summary>
        /// 字串轉換成日期格式
        /// </summary>
        /// <param name="dateTime">時間字串</param>
        /// <returns></returns>
        private static DateTime Parse(string dateTime)
        {
            // Exact match under InvariantCulture: any deviation from TimestampFormat throws
            // FormatException.
            return DateTime.ParseExact(dateTime, TimestampFormat, CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
