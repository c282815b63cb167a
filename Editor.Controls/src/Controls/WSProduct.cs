using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Calretec.Controls
{
    /// <summary>
    /// Класс обертывает вызовы Win32 API компоненты регистрации.
    /// </summary>
    public class WSProduct
    {
        [DllImport("WS_Register.dll", EntryPoint = "CreateCBSHelper")]
        private static extern void CreateCBSHelper(out CBSHelperInterface iCBForm);

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern int SendMessage(IntPtr hWnd, int Msg,
              IntPtr wParam, IntPtr lParam);

        private delegate void CallBackef(RegCheckResult iRetValue,
            [MarshalAs(UnmanagedType.LPWStr)] string eMessage);

        private static CBSHelperInterface aCBSHelper;
        private static CallBackef _callBackef;
        public const int WM_DOREGSUCCESS = 0x0401;
        public const int WM_CLOSE = 0x0010;
        public const uint MSG_ACTIVATION_CLOSE = 0xC35D2851;
        private static RegCheckType _checkType;
        private static WindowInteropHelper _saveOwner;

        static WSProduct()
        {
            CreateCBSHelper(out aCBSHelper);
        }
        /// <summary>
        /// Инициализирует объект. Должна вызываться однократно при старте приложения.
        /// </summary>
        /// <param name="productId">Уникальный идентификатор приложения.</param>
        public static void Init(int productId)
        {
            aCBSHelper.InitProduct(productId);
        }

        /// <summary>
        /// Запускает механизм регистрации. Должна вызываться однократно при старте приложения.
        /// </summary>
        /// <returns>True если приложение было зарегистрировано или находится в пробном периоде. Если False - программа должна завершить работу.</returns>
        public static bool Start()
        {
            return aCBSHelper.Start();
        }

        /// <summary>
        /// Выполняет локальную регистрацию приложения, то есть осуществляет
        /// регистрацию (вручную) без обращения к серверу.
        /// В дальнейшем с помощью метода <see cref="CheckRegister"/> приложение будет выполнять
        /// обращение к серверу и контрольвать состояние регистрации.
        /// </summary>
        /// <param name="eMail">E-Mail пользователя</param>
        /// <param name="regCode">Код регистрации</param>    
        public static void LocalRegister(string eMail, string regCode)
        {
            aCBSHelper.ManualRegisterProduct(eMail, regCode);
        }
        /// <summary>
        /// Осуществляет проверку состояния регистрации приложения.
        /// </summary>
        /// <param name="eMail">E-Mail пользователя</param>    
        public static void CheckRegister(string eMail, RegCheckType checkType, Window checkOwner)
        {
            _checkType = checkType;
            _saveOwner = new WindowInteropHelper(checkOwner);
            _callBackef = CheckResultCallBack;
            aCBSHelper.SetCheckRegCallBack(Marshal.GetFunctionPointerForDelegate(_callBackef));
            aCBSHelper.CheckRegister(eMail, checkType);
            if (_checkType == RegCheckType.CheckOnRegister)
            {
                if (!Start())
                    SendMessage(_saveOwner.Handle, WM_DOREGSUCCESS, IntPtr.Zero, IntPtr.Zero);
            }
        }

        private static void CheckResultCallBack(RegCheckResult iRetValue, string eMessage)
        {
            switch (iRetValue)
            {
                case RegCheckResult.Error:
                case RegCheckResult.OK:
                    {
                        if (_checkType == RegCheckType.CheckOnRegister)
                        {
                            SendMessage(_saveOwner.Handle, WM_DOREGSUCCESS, IntPtr.Zero, IntPtr.Zero);
                            CalretecCopyData.UpdateLicense(true);
                            if (!string.IsNullOrEmpty(eMessage))
                                SimpleMessageDialog.Show((Application.Current != null) ? Application.Current.MainWindow : null, eMessage, WSRegister.AppName, Controls.Properties.StringTable.Close);
                        }
                    }
                    break;
                case RegCheckResult.Warning:
                    {
                        if (_checkType == RegCheckType.CheckOnRegister)
                        {
                            SendMessage(_saveOwner.Handle, WM_DOREGSUCCESS, IntPtr.Zero, IntPtr.Zero);
                            CalretecCopyData.UpdateLicense(true);
                            if (!string.IsNullOrEmpty(eMessage))
                                SimpleMessageDialog.Show((Application.Current != null) ? Application.Current.MainWindow : null, eMessage, WSRegister.AppName, Controls.Properties.StringTable.Close);
                        }
                    }
                    break;
                case RegCheckResult.Quit:
                case RegCheckResult.Refund:
                    {
                        WSRegister.DoUnregistered();
                        SimpleMessageDialog.Show((Application.Current != null) ? Application.Current.MainWindow : null, eMessage, WSRegister.AppName,Controls.Properties.StringTable.Close);
                        CalretecCopyData.ActivationFailed(true);
                    }
                    break;
            }
        }
    }
}
