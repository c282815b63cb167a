/*
 * Describes a record that native code fills in, laid out field by field so its order and byte
 * widths match the native side, and gives it a Zero method that resets every one of its fields to
 * zero, an empty string or a named enum value. The explicit MarshalAs on each field fixes its size
 * in the unmanaged form no matter what the managed type is.
 */
using System.Runtime.InteropServices;
using static AlreRa.SPA5Mapping;

 namespace AlreRa
{
    /// <summary>
    /// Sequential layout keeps the declared field order for marshaling, and the Ansi char set makes
    /// the string field marshal as single-byte characters.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct SPA5Info
    {
        /// <summary>
        /// The string is stored inline as a 42-character buffer, so with Ansi it takes 42 bytes; a
        /// longer value is cut short when marshaled, with room kept for the null terminator.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 42)]
        public string szSerialNumber;
        [MarshalAs(UnmanagedType.U4)]
        public uint dwProductId;
        [MarshalAs(UnmanagedType.U4)]
        public uint dwSerialRank;
        [MarshalAs(UnmanagedType.U1)]
        public byte byVersion;
        /// <summary>
        /// Enum-typed fields marked U1 take one byte each in the unmanaged layout, so they follow
        /// straight on from the previous one-byte fields.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public PRODUCTTYPE byProductType;
        [MarshalAs(UnmanagedType.U2)]
        public ushort wUsers;
        [MarshalAs(UnmanagedType.U1)]
        public INSTALL_MODE byInstallMode;
        [MarshalAs(UnmanagedType.U1)]
        public EXPIRE_MODE byExpireMode;
        [MarshalAs(UnmanagedType.U1)]
        public byte byExpireValue;
        [MarshalAs(UnmanagedType.U4)]
        public uint dwConfigParam;
        [MarshalAs(UnmanagedType.U2)]
        public ushort wSNv5Version;
        [MarshalAs(UnmanagedType.U1)]
        public SNV5ERR_CRYPT bySNv5Err;
        [MarshalAs(UnmanagedType.U1)]
        public SNV5ERROR bySNv5ErrEx;
        [MarshalAs(UnmanagedType.U4)]
        public uint dwSNv5Error;
        [MarshalAs(UnmanagedType.U1)]
        public SNV5CHECK bySNv5Get;
        [MarshalAs(UnmanagedType.U1)]
        public SNV5WARNING bySNv5Set;
        [MarshalAs(UnmanagedType.U1)]
        public IS_EXPIRED fIsExpired;
        [MarshalAs(UnmanagedType.Struct)]
        public SYSTEMTIME stRemainderTime;
        [MarshalAs(UnmanagedType.U4)]
        public uint dwDaysLeft;
        [MarshalAs(UnmanagedType.U4)]
        public uint dwRemainderData;
        /// <summary>
        /// This status is marshaled as a signed 4-byte integer, while the fields around it are
        /// unsigned.
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public ACTIV_STATUS nAPState;
        [MarshalAs(UnmanagedType.U4)]
        public ERRAP dwErrAP;
        [MarshalAs(UnmanagedType.U4)]
        public uint dwAPExchangeSrvErr;
        [MarshalAs(UnmanagedType.U4)]
        public uint dwAPStatusCode;
        [MarshalAs(UnmanagedType.U4)]
        public uint fValidSign;
        /// <summary>
        /// Zero does not always mean numeric zero here: several enum fields get a named value
        /// instead, and the embedded time struct is reset through its own Zero.
        /// </summary>
        public void Zero()
        {
            szSerialNumber = string.Empty;
            dwProductId = 0;
            dwSerialRank = 0;
            byVersion = 0;
            byProductType = PRODUCTTYPE.PRODUCTTYPE_UNDEFINED;
            wUsers = 0;
            byInstallMode = default;
            byExpireMode = default;
            byExpireValue = 0;
            dwConfigParam = 0;
            wSNv5Version = 0;
            bySNv5Err = default;
            bySNv5ErrEx = SNV5ERROR.SNV5ERROR_SUCCESS;
            dwSNv5Error = 0;
            bySNv5Get = SNV5CHECK.SNV5CHECK_INVALID;
            bySNv5Set = SNV5WARNING.SNV5WARNING_INVALID;
            fIsExpired = IS_EXPIRED.DEMO_INVALID;
            // The call goes straight to the field, not to a local copy of it.
            stRemainderTime.Zero();
            dwDaysLeft = 0;
            dwRemainderData = 0;
            dwAPExchangeSrvErr = 0;
            dwAPStatusCode = 0;
            nAPState = ACTIV_STATUS.ACTIV_STATUS_NO_SERVER_CHECK;
            dwErrAP = 0;
            fValidSign = 0;
        }
    }
}
