using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;
using Calretec.Controls.Properties;
using AlreRa;
using API = AlreRa.SPA5Mapping;

namespace Calretec.Controls
{
	/// <summary>
	/// Класс информации о лицензии
	/// </summary>
	public class LicenseInformation : ILicenseInformation, INotifyPropertyChanged
	{
		/// <summary>
		/// Asks the user at construction and records a Yes answer as trial mode; this needs a
		/// running application, because the main window handle is read first.
		/// </summary>
		public LicenseInformation()
		{
			hWndMain = new WindowInteropHelper(Application.Current.MainWindow).Handle;
			_isTrial = MessageBox.Show(StringTable.MessageExitNoBuy,
				StringTable.AppName,
				MessageBoxButton.YesNo) == MessageBoxResult.Yes;
			_isActive = true;
		}

		/// <summary>
		/// Создает экземпляр класса для заданного режима лицензии.
		/// </summary>
		private LicenseInformation(int callType, int productId)
		{
			// The mode is stored before anything else because both UpdateLicenseInfo overloads
			// branch on it: 2 reads the web-service registration, and any other value goes to the
			// native library.
			hProductMode = callType;

			hWndMain = new WindowInteropHelper(Application.Current.MainWindow).Handle;

			_isTimeLimited = false;
			// Mode 1 sets a fixed, fully licensed Pro state and never touches the native library
			// or the web service, so Error stays null.
			if (callType == 1)
			{
				_isPro = true;
				_isTrial = false;
				_isActive = true;
				_isActivated = true;
				return;
			}

			// Only modes 1 and 2 are accepted; the private constructor is reached only through
			// CreateStore (1) and CreateShare (2).
			if (callType != 2)
			{
				throw new NotImplementedException(StringTable.LicenseException_NotInitialize);
			}
			// Failures here are stored in Error rather than thrown, so callers get an instance and
			// must check Error.
			try
			{
				InitWS(productId);
				UpdateLicenseInfo(true);
			}
			catch (Exception ex)
			{
				Error = ex;
			}
		}

		/// <summary>
		/// Создает экземпляр класса и проверяет информацию о лицензии.
		/// </summary>
		/// <param name="serialId"> Идентификатор лицензии, уникальный для каждого типа приложения. </param>
		/// <param name="regKey"> Ключ регистрации.</param>
		public LicenseInformation(string serialId, string regKey)
			: this(serialId, regKey, new WindowInteropHelper(Application.Current.MainWindow).Handle, true)
		{
		}

		/// <summary>
		/// Both strings must be non-empty before any native call. A failed load, signature check or
		/// activation is not thrown from the constructor but kept in Error.
		/// </summary>
		public LicenseInformation(string serialId, string regKey, IntPtr hwndMain, bool activProd = true)
		{
			serialId.NotEmptyString(Resources.paramSerialId, false);
			regKey.NotEmptyString(Resources.paramRegKey, false);

			this.hProductType = serialId;
			this.hRegKey = regKey;
			this.hWndMain = hwndMain;
			try
			{
				// With activProd true, the native call may try product activation instead of only
				// reading the stored state.
				UpdateLicenseInfo(activProd);
			}
			catch (Exception ex)
			{
				Error = ex;
			}
		}

		public static string PhotoClip7SerialId = "LE4s1t5wRr3S2iM6kVv0PE5AE7IrGpGqRo0R8uHlG9ZcXu9XyO7VzY7k0d3CXf9PyBxeUr7O3fvGwjVHNu5Qz918";
		public static string PhotoClip8SerialId = "HK6osXuRyAbpBk1qm6oGC0RNQjzLzDsYB2ucBpQ6VL8Y3zj0G6fvAyAx1uua3U4N0k2hBnCRwX113FaYBr6M3bgb";
		public static string PhotoEditorSerialId = "KtLTV7gkSPmaYPGX7BDP7K5RV5IaUD0oGcrPIX2IdaLHOi6oV04R23A1YTb7AQLxdOfN1U4mOVgIAl47Ec9MK9r6";

		/// <summary>
		/// Product identity is decided by comparing the serial id passed to the constructor with
		/// these fixed strings. Instances from CreateStore or CreateShare never set it, so all four
		/// checks are false for them.
		/// </summary>
		public bool IsPhotoEditor { get { return hProductType == PhotoEditorSerialId; } }

		public bool IsPhotoClip7 { get { return hProductType == PhotoClip7SerialId; } }

		public bool IsPhotoClip8 { get { return hProductType == PhotoClip8SerialId; } }

		public bool IsPhotoClip { get { return hProductType == PhotoClip7SerialId || hProductType == PhotoClip8SerialId; } }

		/// <summary>
		/// Получает название приложения.
		/// </summary>
		/// <param name="defaultAppName">Имя приложения по умолчанию.</param>
		/// <returns>Возвращает имя приложения по умолчанию.</returns>
		public string GetAppName(string defaultAppName)
		{
			// The name is always the argument unchanged, whatever the license state.
			return defaultAppName;
		}

		/// <summary>
		/// Показывает, запущен ли веб-сервис регистрации.
		/// </summary>
		public static bool IsWSStarted
		{
			get { return _isWSStarted; }
		}

		/// <summary>
		/// Инициализация веб-сервиса регистрации.
		/// </summary>
		/// <param name="productId"> Идентификатор приложения. </param>
		public static void InitWS(int productId)
		{
			// The web service is process-wide and starts once. A later call with the same id
			// returns quietly, and a different id throws, because the started service stays bound
			// to the first id.
			if (_isWSStarted)
			{
				if (productId != PidInit)
				{
					throw new ArgumentException(StringTable.LicenseException_AlreadyInit);
				}
				return;
			}
			// The id and the started flag are set before the registration check, so a failure in
			// CheckRegister still leaves the service counted as started.
			PidInit = productId;
			WSProduct.Init(PidInit);
			WSProduct.Start();
			_isWSStarted = true;
			// A check on start is only made when a registration is already stored.
			if (!WSRegister.Registered)
			{
				return;
			}
			WSProduct.CheckRegister(WSRegister.Email, RegCheckType.CheckOnStart, Application.Current.MainWindow);
		}

		/// <summary>
		/// Создает экземпляр класса LicenseInformation, для выполнения операции чтения и записи в хранилищем.
		/// </summary>
		public static LicenseInformation CreateStore()
		{
			return new LicenseInformation(1, 0);
		}

		/// <summary>
		/// Создает экземпляр класса LicenseInformation
		/// </summary>
		/// <param name="productId"> Идентификатор лицензии, уникальный для каждого типа приложения. </param>
		public static LicenseInformation CreateShare(int productId)
		{
			return new LicenseInformation(2, productId);
		}

		/// <summary>
		/// Получает или задает ошибку инициализации.
		/// </summary>
		public Exception Error { get; set; }

		/// <summary>
		/// Происходит при изменении значения свойства.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Происходит после обновления информации о лицензии.
		/// </summary>
		public event EventHandler LicenseChanged;

		/// <summary>
		/// Возвращает срок действия вашего пробного периода.
		/// </summary>
		public DateTimeOffset ExpirationDate
		{
			get
			{
				return _expirationDate;
			}

			private set
			{
				if (_expirationDate == value)
				{
					return;
				}

				_expirationDate = value;
				RaisePropertyChanged(StringTable.PropertyExpirationDate);
			}
		}

		/// <summary>
		/// Возвращает значение, показывающее значение доступа к программному компоненту. Компонент может быть недоступен, потому что срок действия пробной версии или лицензии истек, потому что неверный закрытый ключ предоставлен лицензии провайдера, ключ лицензии превышает лимит использования или контекст програмного компонента является недопустимым.
		/// </summary>
		public bool IsActive
		{
			get
			{
				return _isActive;
			}

			private set
			{
				if (_isActive == value)
				{
					return;
				}

				_isActive = value;
				RaisePropertyChanged(StringTable.PropertyIsActive);
			}
		}

		/// <summary>
		/// Возвращает значение, показывающее, используется ли лицензия в пробную версию.
		/// </summary>
		public bool IsTrial
		{
			get
			{
				return _isTrial;
			}

			private set
			{
				if (_isTrial == value)
				{
					return;
				}

				_isTrial = value;
				RaisePropertyChanged(StringTable.PropertyIsTrial);
			}
		}

		/// <summary>
		/// Возвращает значение, показывающее, существует ли в хранилище лицензионная информация, данной версии продукта.
		/// </summary>
		public bool HasNoData
		{
			get
			{
				return _hasNoData;
			}

			private set
			{
				if (_hasNoData == value)
				{
					return;
				}

				_hasNoData = value;
				RaisePropertyChanged(StringTable.PropertyHasNoData);
			}
		}

		/// <summary>
		/// Возвращает дополнительное состояние лицензии.
		/// </summary>
		public uint Flags
		{
			get
			{
				return _flags;
			}

			private set
			{
				if (_flags == value)
				{
					return;
				}

				_flags = value;
				RaisePropertyChanged(StringTable.PropertyFlags);
			}
		}

		/// <summary>
		/// Возвращает значение, показывающее, ограничена ли лицензия по времени.
		/// </summary>
		public bool IsTimeLimited
		{
			get
			{
				return _isTimeLimited;
			}

			private set
			{
				if (_isTimeLimited == value)
				{
					return;
				}

				_isTimeLimited = value;
				RaisePropertyChanged(StringTable.PropertyIsTimeLimited);
			}
		}

		/// <summary>
		/// Возвращает или задает оставшееся количество дней.
		/// </summary>
		public int DaysLeft
		{
			get
			{
				return _daysLeft;
			}

			set
			{
				if (_daysLeft == value)
				{
					return;
				}

				_daysLeft = value;
				RaisePropertyChanged(StringTable.PropertyDaysLeft);
			}
		}

		/// <summary>
		/// Возвращает или задает почту для активации программы.
		/// </summary>
		public string Email
		{
			get
			{
				return _email;
			}

			set
			{
				if (_email == value)
				{
					return;
				}

				_email = value;
				RaisePropertyChanged(StringTable.PropertyEmail);
			}
		}

		/// <summary>
		/// Возвращает или задает ключ продукта, чтобы активировать программу.
		/// </summary>
		public string ProductKey
		{
			get
			{
				return _productKey;
			}

			set
			{
				if (_productKey == value)
				{
					return;
				}

				_productKey = value;
				RaisePropertyChanged(StringTable.PropertyProductKey);
			}
		}

		/// <summary>
		/// Возвращает или задает срок действия лицензии в днях.
		/// </summary>
		public int DaysExpire
		{
			get
			{
				return _daysExpire;
			}
			set
			{
				if (_daysExpire == value)
				{
					return;
				}

				_daysExpire = value;
				RaisePropertyChanged(StringTable.PropertyDaysExpire);
			}
		}

		/// <summary>
		/// Если истинно, доступны функции профессиональной версии.
		/// </summary>
		public bool IsPro
		{
			get
			{
				return _isPro;
			}

			private set
			{
				if (_isPro == value)
				{
					return;
				}

				_isPro = value;
				RaisePropertyChanged(StringTable.PropertyIsPro);
			}
		}

		/// <summary>
		/// Если истинно, установлены оба младших флага лицензии.
		/// </summary>
		public bool IsWIP
		{
			get
			{
				return _isWIP;
			}

			private set
			{
				if (_isWIP == value)
				{
					return;
				}

				_isWIP = value;
				RaisePropertyChanged(StringTable.PropertyIsWIP);
			}
		}

		/// <summary>
		/// Если истинно, лицензия активирована.
		/// </summary>
		public bool IsActivated
		{
			get { return _isActivated; }
			set
			{
				if (_isActivated == value)
				{
					return;
				}

				_isActivated = value;
				RaisePropertyChanged(StringTable.Activated);
			}
		}

		/// <summary>
		/// Set from the native library's last read or write. It is reset to null before each call,
		/// so it stays null if loading the library throws.
		/// </summary>
		public SNV5GetResult? LastGetResult
		{
			get; set;
		}

		public SNV5SetResult? LastSetResult
		{
			get; set;
		}

		internal string hProductType;
		internal string hRegKey;
		internal IntPtr hWndMain;
		private SPA5Info hLicenseInformation;

		/// <summary>
		/// Режим лицензии.
		/// </summary>
		private int hProductMode;

		private static bool _isWSStarted;

		private static int PidInit;

		private DateTimeOffset _expirationDate;

		private bool _isActive;

		private bool _isTrial;

		private bool _hasNoData;

		private uint _flags;

		private bool _isTimeLimited;

		private int _daysLeft;

		private string _email;

		private string _productKey;

		private int _daysExpire;

		private bool _isPro;

		private bool _isWIP;

		private bool _isActivated;

		/// <summary>
		/// Copies the handler into a local first, so a subscriber that detaches on another thread
		/// between the check and the call cannot cause a null invocation.
		/// </summary>
		private void RaisePropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
			if (propertyChanged == null)
			{
				return;
			}
			propertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		private void UpdateLicenseInfo()
		{
			// In web-service mode the state is built from the registration alone: always active,
			// never activated, time limited with a fixed 7-day term, and Flags fixed to 1. That
			// makes IsPro true and IsWIP false.
			if (hProductMode == 2)
			{
				var registered = WSRegister.Registered;
				HasNoData = !registered;
				IsTrial = !registered;
				IsActive = true;
				IsActivated = false;
				IsTimeLimited = true;
				DaysLeft = WSRegister.DaysLeft;
				DaysExpire = 7;
				Flags = 1;
				IsPro = (Flags & 1U) == 1U;
				IsWIP = (Flags & 3U) == 3U;
				if (registered)
				{
					Email = WSRegister.Email;
					ProductKey = WSRegister.RegCode;
				}
				else
				{
					Email = null;
					ProductKey = null;
				}

				var licenseChanged = LicenseChanged;
				if (licenseChanged != null)
				{
					licenseChanged(this, EventArgs.Empty);
				}
			}
			else
			{
				// Native mode maps the structure the last SPA5_Get filled in. SetSerial reaches
				// this only through a fresh SPA5_Get, so the fields always come from a read.
				HasNoData = hLicenseInformation.bySNv5Get == API.SNV5CHECK.SNV5CHECK_NO_DATA;
				IsTrial = hLicenseInformation.byInstallMode == API.INSTALL_MODE.INSTALL_MODE_DEMO;
				IsActive = hLicenseInformation.bySNv5Get == API.SNV5CHECK.SNV5CHECK_DEMO_ACTIVE || hLicenseInformation.bySNv5Get == API.SNV5CHECK.SNV5CHECK_COMPLETE_ACTIVE;
				IsActivated = hLicenseInformation.nAPState == API.ACTIV_STATUS.ACTIV_STATUS_ALLOWED;

				IsTimeLimited = hLicenseInformation.byExpireMode == API.EXPIRE_MODE.EXPIRE_TIME_DAYS || hLicenseInformation.byExpireMode == API.EXPIRE_MODE.EXPIRE_TIME_WEEKS;
				// DaysLeft and DaysExpire are zeroed when there is no time limit, but
				// ExpirationDate keeps its previous value.
				if (IsTimeLimited)
				{
					// A weeks-based expiry is turned into days, e.g. an expire value of 3 in weeks
					// gives DaysExpire 21.
					DaysExpire = (int)(hLicenseInformation.byExpireMode == API.EXPIRE_MODE.EXPIRE_TIME_WEEKS ? hLicenseInformation.byExpireValue * 7U : hLicenseInformation.byExpireValue);
					DaysLeft = (int)hLicenseInformation.dwDaysLeft;
					// The expiration date is computed from the current UTC time, so it shifts each
					// time the information is refreshed.
					ExpirationDate = new DateTimeOffset(DateTime.UtcNow.AddDays(DaysLeft));
				}
				else
				{
					DaysLeft = 0;
					DaysExpire = 0;
				}

				Flags = hLicenseInformation.dwConfigParam;
				// Bit 0 alone gives Pro. IsWIP needs both bits 0 and 1, e.g. Flags 3 gives Pro and
				// WIP, and Flags 1 gives Pro only.
				IsPro = (Flags & 1U) == 1U;
				IsWIP = (Flags & 3U) == 3U;

				ProductKey = hLicenseInformation.szSerialNumber;

				// LicenseChanged is raised after every refresh, whether or not any property
				// actually changed.
				var licenseChanged = LicenseChanged;
				if (licenseChanged != null)
				{
					licenseChanged(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Регистрирует продукт через веб-сервис.
		/// </summary>
		/// <param name="email">Адрес электронной почты для регистрации.</param>
		/// <param name="regCode">Новый рег. ключ.</param>
		public bool SetSerialWS(string email, string regCode)
		{
			// Returns false both when the service rejects the registration and when a later step
			// throws; only the exception case sets Error.
			bool result = false;
			try
			{
				if (WSRegister.DoRegistration(email, regCode))
				{
					try
					{
						// The registration is stored locally and confirmed before the properties
						// are refreshed, so the refresh reads the new e-mail and code.
						WSProduct.LocalRegister(WSRegister.Email, WSRegister.RegCode);
						WSProduct.CheckRegister(WSRegister.Email, RegCheckType.CheckOnRegister, Application.Current.MainWindow);
						UpdateLicenseInfo();
						result = true;
					}
					catch (Exception ex)
					{
						Error = ex;
					}
				}
			}
			catch (Exception ex)
			{
				Error = ex;
			}
			return result;
		}

		/// <summary>
		/// Устанавливает серийный номер для активации в локальном режиме.
		/// Серийный номер необходимо ввести в полном формате, включая разделительные знаки, так как проверка проводится только с этим видом серийного номера. 
		/// </summary>
		/// <param name="newSerial">Новый серийный номер для активации.</param>
		public bool SetSerial(string newSerial)
		{
			bool result = false;
			try
			{
				// The new serial is written first and only then re-read with activation. The
				// visible properties are updated from that second read, not from the write result.
				if (UpdateLicenseInfo(newSerial, true))
				{
					try
					{
						UpdateLicenseInfo(true);
						result = true;
					}
					catch (Exception ex)
					{
						Error = ex;
					}
				}
			}
			catch (Exception ex)
			{
				Error = ex;
			}
			return result;
		}

		/// <summary>
		/// Получает и обновляет информацию о лицензии.
		/// </summary>
		/// <param name="doProductActivation">Если параметр ложный, информация о лицензиях только проверяется.</param>
		private bool UpdateLicenseInfo(bool doProductActivation)
		{
			if (hProductMode == 2)
			{
				if (WSRegister.Registered)
				{
					WSProduct.LocalRegister(WSRegister.Email, WSRegister.RegCode);
				}
				UpdateLicenseInfo();
				return true;
			}

			// LastGetResult and the info structure are reset before loading, so a failed call
			// never leaves data from an earlier read behind.
			LastGetResult = null;
			hLicenseInformation = new SPA5Info();
			hLicenseInformation.Zero();

			// The library load result must have this bit set; otherwise nothing is queried and the
			// call throws.
			if ((API.SPA5_Load(hWndMain) & 262144u) == 0u)
			{
				throw new UnauthorizedAccessException(StringTable.LicenseException_LoadLibraryFailed);
			}

			API.SPA5_Get(hRegKey, hProductType, ref hLicenseInformation, doProductActivation ? 1 : 0, hWndMain, -2);

			LastGetResult = (SNV5GetResult)hLicenseInformation.bySNv5Get;
			var dwErrAP = hLicenseInformation.dwErrAP;
			// A multi-instance error, or a signature result without the same bit, stops the read
			// before any property is updated.
			if ((dwErrAP & API.ERRAP.ERRAP_MULTI_INSTANCE) != 0 || (hLicenseInformation.fValidSign & 262144u) == 0u)
			{
				throw new UnauthorizedAccessException(StringTable.LicenseException_Something);
			}

			// A complete success still throws when activation is forbidden or denied for multiple
			// instances. On that path the properties are not refreshed.
			if (API.SNV5CHECK_SUCCESS_COMPLETE(hLicenseInformation.bySNv5Get))
			{
				if (hLicenseInformation.nAPState == API.ACTIV_STATUS.ACTIV_STATUS_FORBIDDEN ||
					API.IS_ERRAPMULTI_DENIED(dwErrAP))
				{
					throw new UnauthorizedAccessException(StringTable.EnterProductKeyDialog_Forbidden);
				}
				UpdateLicenseInfo();
				return true;
			}
			// For any other status the properties are still refreshed, and the result is whatever
			// IsActive became.
			UpdateLicenseInfo();
			return IsActive;
		}

		/// <summary>
		/// Устанавливает серийный номер для активации в локальном режиме.
		/// Серийный номер необходимо ввести в полном формате, включая разделительные знаки, так как проверка проводится только с этим видом серийного номера. 
		/// </summary>
		/// <param name="newSerial">Новый серийный номер.</param>
		/// <param name="doProductActivation">Если параметр ложный, информация о лицензиях только проверяется.</param>
		/// <returns>Если истина, серийный номер был успешно зарегистрирован.</returns>
		private bool UpdateLicenseInfo(string newSerial, bool doProductActivation)
		{
			// Writes the serial without changing this object's properties; the caller must re-read
			// to see the new state.
			bool result = false;

			LastSetResult = null;
			var spa5Info = new SPA5Info();
			spa5Info.Zero();

			if ((API.SPA5_Load(hWndMain) & 262144u) == 0u)
			{
				throw new UnauthorizedAccessException(StringTable.LicenseException_LoadLibraryFailed);
			}

			API.SPA5_Set(hRegKey, hProductType, newSerial, ref spa5Info, doProductActivation ? 1 : 0, hWndMain, -2);

			LastSetResult = (SNV5SetResult)spa5Info.bySNv5Set;
			var dwErrAP = spa5Info.dwErrAP;
			if ((dwErrAP & API.ERRAP.ERRAP_MULTI_INSTANCE) != 0 || (spa5Info.fValidSign & 262144u) == 0u)
			{
				throw new UnauthorizedAccessException(StringTable.LicenseException_Something1);
			}

			// Only a register result from the library counts as success, and even then it throws
			// when activation is forbidden or denied for multiple instances.
			if (API.SNV5WARNING_SUCCESS_REGISTER(spa5Info.bySNv5Set))
			{
				if (spa5Info.nAPState == API.ACTIV_STATUS.ACTIV_STATUS_FORBIDDEN ||
					API.IS_ERRAPMULTI_DENIED(dwErrAP))
				{
					throw new UnauthorizedAccessException(StringTable.EnterProductKeyDialog_Forbidden);
				}
				result = true;
			}

			return result;
		}
	}
}
