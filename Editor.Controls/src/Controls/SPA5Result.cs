/*
 * Read-only view over an AlreRa.SPA5Info record, turning its install and expiry fields into simple
 * values: a trial flag, a time-limit flag, days left and total days, the serial number, a
 * configuration value and an expiry date.
 */
using System;

namespace Calretec.Controls
{
    public class SPA5Result
    {
        private AlreRa.SPA5Info info;

        /// <summary>
        /// Only code in this assembly can create one.
        /// </summary>
        internal SPA5Result(AlreRa.SPA5Info info)
        {
            this.info = info;
        }

        public bool IsTrial { get { return info.byInstallMode == AlreRa.SPA5Mapping.INSTALL_MODE.INSTALL_MODE_DEMO; } }

        public bool IsTimeLimited { get { return info.byExpireMode == AlreRa.SPA5Mapping.EXPIRE_MODE.EXPIRE_TIME_DAYS || info.byExpireMode == AlreRa.SPA5Mapping.EXPIRE_MODE.EXPIRE_TIME_WEEKS; } }

        public int DaysLeft { get { return (int)info.dwDaysLeft; } }

        public int DaysExpire
        {
            get
            {
                if (info.byExpireMode == AlreRa.SPA5Mapping.EXPIRE_MODE.EXPIRE_TIME_DAYS)
                {
                    return info.byExpireValue;
                }
                else if (info.byExpireMode == AlreRa.SPA5Mapping.EXPIRE_MODE.EXPIRE_TIME_WEEKS)
                {
                    // Weeks are converted to days, e.g. an expire value of 4 gives 28.
                    return (info.byExpireValue * 7);
                }
                else return 0;
            }
        }
        
        public string ProductKey { get { return info.szSerialNumber; } }
        
        public uint Custom { get { return info.dwConfigParam; } }

        /// <summary>
        /// Recomputed from today's date on every read, so it moves with the current day instead of
        /// being fixed.
        /// </summary>
        public DateTime ExpireDate { get { return DateTime.Today.AddDays(DaysLeft); } }
    }
}
