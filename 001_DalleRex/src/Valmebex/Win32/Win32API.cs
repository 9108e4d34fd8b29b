/*
 * Declares P/Invoke entry points into kernel32, user32 and comctl32 for file and device I/O,
 * overlapped I/O, file search, events, menus, window messages and animation controls, and wraps
 * the private raw forms in public typed overloads. The typed CreateFile, ReadFile, WriteFile,
 * FindFirstFile, FindNextFile and GetSystemMetrics overloads cast enum arguments to the integers
 * the native calls take, or convert Win32FindData into FindData. A handle from CreateFile is
 * tested with IsValidHandle and released with CloseHandle; a FindFirstFile handle is walked with
 * FindNextFile and released with FindClose. The static constructor fixes ACM_OPEN to the animation
 * open message that matches the system character size.
 */
namespace Valmebex.Win32
{
	using System;
	using System.Runtime.InteropServices;
	using System.Threading;

	/// <summary>
	/// Win32APIのインポートラッパーです。
	/// </summary>
	public class Win32API
	{
		#region DLLの名前

		///<summary>Kernel DLL name</summary>
		private const string DLL_PATH			= "kernel32.dll";

		///<summary>User Dll Name</summary>
		private const string USER_DLL			= "user32.dll";
		#endregion

		#region 定数

		/// <summary>
		/// ANIMATE_CLASS
		/// </summary>
		public const int ICC_ANIMATE_CLASS		= 0x00000080;

		/// <summary>
		/// マウスからの問い合わせメッセージです。WM_NCHITTESTメッセージは、
		/// マウスが移動したときや、ボタンが押されたときなど、
		/// マウスの状態が変化するたびに発生して、
		/// アクティブでないウィンドウにWM_MOUSEMOVEメッセージを転送する
		///</summary>
		public const int WM_NCHITTEST				= 0x0084;

		/// <summary>
		/// アニメーションをオープンします。
		/// </summary>
		public const int ACM_OPENA				= 0x0464;

		/// <summary>
		/// アニメーションをオープンします。
		/// </summary>
		public const int ACM_OPENW				= 0x0467;

		/// <summary>
		///指定された範囲でAVIアニメーションを繰り返して再生します。
		/// </summary>
		public const int ACM_PLAY				= 0x0465;

		/// <summary>
		/// 再生を停止します。
		/// </summary>
		public const int ACM_STOP				= 0x0466;

		/// <summary>
		/// アニメーション開始の通知メッセージです。
		/// </summary>
		public const int ACN_START				= 1;

		/// <summary>
		/// アニメーション停止の通知メッセージです。
		/// </summary>
		public const int ACN_STOP					= 2;

		/// <summary>
		/// 自動的に再生を開始します。
		/// </summary>
		public const int ACS_AUTOPLAY				= 0x0004;

		/// <summary>
		/// ビデオを中央に表示します。
		/// </summary>
		public const int ACS_CENTER				= 0x0001;

		///<summary>ビデオをタイマーで再生します。</summary>
		public const int ACS_TIMER				= 0x0008;

		/// <summary>
		/// ビデオの背景色を透明に設定します。
		/// </summary>
		public const int ACS_TRANSPARENT			= 0x0002;

		/// <summary>
		/// Hit-test result codes from the Windows API that a WM_NCHITTEST handler can return:
		/// HTCLIENT reports the point as client area, HTBORDER as the window border.
		/// </summary>
		public const int HTCLIENT					= 1;
		public const int HTBORDER					= 18;
		#endregion

		#region Reference メソッド

		#region GetSystemMenu
		/// <summary>
		/// GetSystemMenu
		/// </summary>
		[DllImport(USER_DLL)]
		public static extern IntPtr GetSystemMenu(IntPtr hWnd, int bRevert);
		#endregion

		#region AppendMenu
		/// <summary>
		/// AppendMenu
		/// </summary>
		[DllImport(USER_DLL)]
		public static extern bool AppendMenu(
			IntPtr hMenu,
			MenuFlags uFlags,
			uint uIDNewItem,
			string lpNewItem);
		#endregion
		
		#region InsertMenu
		/// <summary>
		/// InsertMenu
		/// </summary>
		[DllImport(USER_DLL)]
		public static extern bool InsertMenu(
			IntPtr hMenu,
			int uPosition,
			MenuFlags uFlags,
			uint uIDNewItem,
			string lpNewItem);
		#endregion
		
		#region SendMessage
		/// <summary>
		/// SendMessage
		/// </summary>
		[DllImport(USER_DLL, CharSet = CharSet.Auto)]
		public static extern int SendMessage(
			HandleRef	hWnd,
			int			wMsg,
			int			wParam,
			int			lParam);

		/// <summary>
		/// SendMessage
		/// </summary>
		[DllImport(USER_DLL, CharSet = CharSet.Auto)]
		public static extern int SendMessage(
			HandleRef	hWnd,
			int			wMsg,
			int			wParam,
			IntPtr		lParam);

		/// <summary>
		/// SendMessage
		/// </summary>
		[DllImport(USER_DLL, CharSet = CharSet.Auto)]
		public static extern int SendMessage(
			HandleRef	hWnd,
			int			wMsg,
			int			wParam,
			string		lParam);

		/// <summary>
		/// SendMessage with a handle, such as a module's, in wParam
		/// </summary>
		[DllImport(USER_DLL, CharSet = CharSet.Auto)]
		public static extern int SendMessage(
			HandleRef	hWnd,
			int			wMsg,
			IntPtr		wParam,
			IntPtr		lParam);
		#endregion

		#region InitCommonControls
		/// <summary>
		/// InitCommonControls
		/// </summary>
		[DllImport("comctl32.dll")]
		public static extern void InitCommonControls();

		/// <summary>
		/// InitCommonControls
		/// </summary>
		[DllImport("comctl32.dll", EntryPoint="InitCommonControlsEx")]
		public static extern bool InitCommonControls(INITCOMMONCONTROLSEX iccex);
		#endregion
		#region LoadLibraryEx
		/// <summary>
		/// LoadLibraryEx
		/// </summary>
		[DllImport("kernel32", CharSet=CharSet.Auto)]
		public static extern IntPtr LoadLibraryEx(string lpLibFileName, int hFile, int dwFlags);
		#endregion

		#region FreeLibrary
		/// <summary>
		/// FreeLibrary
		/// </summary>
		[DllImport("kernel32", CharSet=CharSet.Auto)]
		public static extern int FreeLibrary(IntPtr hLibModule);
		#endregion

		#region WriteFile
		/// <summary>
		///指定したファイルまたは入出力デバイスにデータを書き込みます
		/// </summary>
		[DllImport(DLL_PATH)]
		private static extern bool WriteFile(
			IntPtr hFile,
			byte [] lpBuffer,
			int nNumberOfBytesToWrite,
			ref int lpNumberOfBytesWritten,
			int iDummy);

		/// <summary>
		/// ファイルまたは入出力デバイスに書き込みます
		/// </summary>
		/// <param name="hFile">ファイルデバイスのハンドル</param>
		/// <param name="lpBuffer">ファイルデバイスに書き込むデータを保
		/// 持しているバッファへのポインタ</param>
		/// <param name="nNumberOfBytesToWrite">ファイルデバイスに書き
		/// 込む文字の数</param>
		/// <param name="lpNumberOfBytesWritten">実際に書き込まれた文字数</param>
		/// <param name="lpOverlapped">オーバーラップトの出力/入力を行うファイル用
		/// には、オーバーラップ I/O を管理するための  OVERLAPPED構造体を指定し
		/// ます</param>
		[DllImport(DLL_PATH)]
		public static extern bool WriteFile(
			IntPtr hFile,
			byte[] lpBuffer,
			int nNumberOfBytesToWrite,
			ref int lpNumberOfBytesWritten,
			ref NativeOverlapped lpOverlapped);
		#endregion

		#region ReadFile
		/// <summary>
		/// ファイルデバイスからデータを読み込みます
		/// </summary>
		/// <param name="hFile">ファイルデバイスのハンドル</param>
		/// <param name="lpBuffer">ファイルデバイスから読み込んだデータを
		/// 格納するバッファへのポインタ</param>
		/// <param name="nNumberOfBytesToRead">ファイルデバイスから読み込む文
		/// 字の数</param>
		/// <param name="lpNumberOfBytesRead"> 実際に読み込まれた文字数</param>
		[DllImport(DLL_PATH)]
		private static extern bool ReadFile(
			IntPtr hFile,
			byte [] lpBuffer,
			int nNumberOfBytesToRead,
			ref int lpNumberOfBytesRead,
			int iDummy);

		/// <summary>
		/// ファイルデバイスからデータを読み込みます
		/// </summary>
		/// <param name="hFile">ファイルデバイスのハンドル</param>
		/// <param name="lpBuffer">ファイルデバイスから読み込んだデータを
		/// 格納するバッファへのポインタ</param>
		/// <param name="nNumberOfBytesToRead">ファイルデバイスから読み込む文
		/// 字の数</param>
		/// <param name="lpNumberOfBytesRead"> 実際に読み込まれた文字数</param>
		/// <param name="lpOverlapped">オーバーラップトの出力/入力を行うファイル用
		/// には、オーバーラップ I/O を管理するための  OVERLAPPED構造体を指定し
		/// ます</param>
		[DllImport(DLL_PATH)]
		public static extern bool ReadFile(
			IntPtr hFile,
			byte[] lpBuffer,
			int nNumberOfBytesToRead,
			ref int lpNumberOfBytesRead,
			ref NativeOverlapped lpOverlapped);
		#endregion

		#region CreateFile
		/// <summary>
		/// ファイルを開いてディスク上のファイルにアクセスするための、通信リ
		/// ソースのハンドルを作成する
		/// </summary>
		/// <param name="lpFileName">作成、または開くファイルまたはデバイスの名前</param>
		/// <param name="dwDesiredAccess">ファイルへのアクセスタイプ</param>
		/// <param name="dwShareMode">ファイルの共有方法</param>
		/// <param name="iDummy">ファイルに設定するセキュリテ
		/// ィ記述子 NULL、ハンドルが継承されないように設定する場合に指定する</param>
		/// <param name="dwCreationDisposition">ファイルが存在するか存在しない
		/// かの動作を決める</param>
		/// <param name="dwFlagsAndAttributes">ファイル属性</param>
		/// <param name="hTemplateFile">テンプレートファイルへのハンドル</param>
		/// <returns>戻り値が INVALID_HANDLE_VALUE の場合はエラー</returns>
		[DllImport(DLL_PATH)]
		private static extern IntPtr CreateFile(
			string lpFileName,
			uint dwDesiredAccess,
			int dwShareMode,
			int iDummy,
			int dwCreationDisposition,
			int dwFlagsAndAttributes,
			IntPtr hTemplateFile);

		/// <summary>
		/// ファイルを開いてディスク上のファイルにアクセスするための、通信リ
		/// ソースのハンドルを作成する
		/// </summary>
		/// <param name="lpFileName">作成、または開くファイルまたはデバイスの名前</param>
		/// <param name="dwDesiredAccess">ファイルへのアクセスタイプ</param>
		/// <param name="dwShareMode">ファイルの共有方法</param>
		/// <param name="lpSecurityAttributes">ファイルに設定するセキュリティ
		/// 記述子  NULL、ハンドルが継承されないように設定する場合に指定する</param>
		/// <param name="dwCreationDisposition">ファイルが存在するか存在しない
		/// かの動作を決める</param>
		/// <param name="dwFlagsAndAttributes">ファイル属性</param>
		/// <param name="hTemplateFile">テンプレートファイルへのハンドル</param>
		/// <returns>戻り値が INVALID_HANDLE_VALUE の場合はエラー</returns>
		[DllImport(DLL_PATH)]
		private static extern IntPtr CreateFile(
			string lpFileName,
			uint dwDesiredAccess,
			int dwShareMode,
			ref SecurityAttributes lpSecurityAttributes,
			int dwCreationDisposition,
			int dwFlagsAndAttributes,
			IntPtr hTemplateFile);
		#endregion

		#region CloseHandle
		/// <summary>
		/// オブジェクトを閉じる・ファイル・インスタンス
		/// </summary>
		/// <param name="hObject">オブジェクトハンドル</param>
		/// <returns>失敗すると、戻り値は false になります</returns>
		[DllImport(DLL_PATH)]
		public static extern bool CloseHandle(
			IntPtr hObject);
		#endregion

		#region GetLastError
		/// <summary>
		/// スレッドに関連付けられた最新のエラーコードを取得する
		///
		/// Returns : DWORD
		/// 関数の戻り値は、直前に呼ばれたスレッドのエラーコードである
		/// 戻り値に、ERROR_SUCCESS がかえされる場合、操作は正常終了したことを表す
		/// </summary>
		[DllImport(DLL_PATH)]
		public static extern int GetLastError();
		#endregion

		#region GetOverlappedResult
		/// <summary>
		/// 直前のオーバーラップドI/OOperationの結果を報告する
		/// </summary>
		/// <param name="hFile">ファイル、パイプ、もしくは通信機器のハンドル
		/// （このハンドルは作成時に
		/// FILE_FLAG_OVERLAPPED用に設定される)</param>
		/// <param name="objOverlapped">OVERLAPPED構造体（このパラメータには
		/// 非同期でI/O 機能の overlapped を呼ぶのと同じ構造体を指定する）</param>
		/// <param name="lpNumberOfBytesTransferred">I/Oによって実際に転送さ
		/// れたバイト数を返す</param>
		/// <param name="bWait">overlapped 操作が完了していない時に
		/// 待機するかどうか</param>
		/// <returns>成功すると、戻り値は 0 以外（true）</returns>
		[DllImport(DLL_PATH)]
		public static extern bool GetOverlappedResult(
			IntPtr hFile,
			ref NativeOverlapped objOverlapped,
			ref int lpNumberOfBytesTransferred,
			bool bWait);
		#endregion

		#region CancelIo
		/// <summary>
		/// 指定したファイルハンドルについて完了を保 保 留レしている全ての非同期 入
		/// /出力（I/O）オペレーションをキャンセルする。
		/// </summary>
		/// <param name="hFile">I/O オペレーションが実行されるファイルのハンドル</param>
		/// <returns>成功すると戻り値は 0 以外（true）</returns>
		[DllImport(DLL_PATH)]
		public static extern bool CancelIo(
			IntPtr hFile);
		#endregion

		#region FindFirstFile
		/// <summary>
		/// 指定されたファイル名に対応するファイルの検索を開始する
		/// </summary>
		/// <param name="fileName">ディレクトリまたは pathの有効なファイル名</param>
		/// <param name="findFileData">ファイルに見つかったデータが入る構造体</param>
		/// <returns>指定した条件に一致するファイルが見つからない場合、INVALID_HANDLE_VALUE</returns>
		[DllImport(DLL_PATH, CharSet=CharSet.Auto)]
		private static extern IntPtr FindFirstFile(
			string fileName,
			ref Win32FindData findFileData);

		/// <summary>
		/// Raw form used only by the public FindNextFile wrapper; it returns false once no further
		/// match exists or the call fails, and GetLastError then tells which.
		/// </summary>
		[DllImport(DLL_PATH, CharSet=CharSet.Auto)]
		private static extern bool FindNextFile(
			IntPtr hFindFile,
			ref Win32FindData findFileData);
		#endregion

		#region FindClose
		/// <summary>
		/// ファイル　検索ハンドルを閉じる
		/// </summary>
		/// <param name="hFindFile">検索ハンドル</param>
		[DllImport(DLL_PATH)]
		public static extern bool FindClose(
			IntPtr hFindFile);
		#endregion

		#region GetSystemMetrics
		/// <summary>
		/// GetSystemMetrics - システム構成の設定又は、項目サイズを秩序だった方法で
		///								情報をとってきます。
		/// </summary>
		[DllImport(USER_DLL)]
		private static extern int GetSystemMetrics(int iIndex);
		#endregion

		#endregion

		#region #####MSDNより#####
		#region CreateEvent
		/// <summary>
		/// CreateEvent をドットネットで、DLLインポートします。
		/// </summary>
		[DllImport(DLL_PATH)]
		public static extern IntPtr CreateEvent(
			int lpSecurityAttributes,
			bool bManualReset,
			bool bInitialState,
			string lpName
			);
		#endregion

		#region ResetEvent
		/// <summary>
		/// 名前付きまたは名前なしのイベントオブジェクトの状態を、シグナルなし
		/// に設定します。
		/// </summary>
		/// <param name="hEvent">EVENT_MODIFY_STATE アクセス権を持つイベ
		/// ントオブジェクトのハンドル</param>
		/// <returns>正常終了した場合は true、エラーが発生したとき
		/// は false になります。</returns>
		[DllImport(DLL_PATH)]
		public static extern bool ResetEvent(
			IntPtr hEvent
			);
		#endregion

		#region WaitForMultipleObjects
		/// <summary>
		/// WaitForMultipleObjects
		/// </summary>
		[DllImport(DLL_PATH)]
		public static extern int WaitForMultipleObjects(
			int nCount,
			ref IntPtr lpHandles,
			bool bWaitAll,
			uint dwMilliseconds
			);
		#endregion
		#endregion

		/// <summary>
		/// 初期化済み共通コントロールの情報をオペレ
		/// ーティングシステムから読み込むために、applicationによって
		/// 使用される構造体
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public class INITCOMMONCONTROLSEX
		{
			/// <summary>
			/// サイズ
			/// </summary>
			public int dwSize;
		
			/// <summary>
			/// 初期化済み共通コントロールを識別します。
			/// </summary>
			public int dwICC;

			/// <summary>
			/// constructor
			/// </summary>
			public INITCOMMONCONTROLSEX()
			{
				// Set to 8 because the struct holds exactly two 4-byte ints, dwSize and dwICC; the
				// native call reads this field to learn the structure size, so adding a field
				// means updating this value.
				dwSize	= 8;
			}

			/// <summary>
			/// constructor
			/// </summary>
			public INITCOMMONCONTROLSEX(int icc): this()
			{
				// Chains to the parameterless constructor first, so dwSize is always 8 before
				// dwICC is set, for example to ICC_ANIMATE_CLASS.
				dwICC = icc;
			}
		}

		#region Win32FindData
		/// <summary>
		/// Win32FindData構造体
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
		public struct Win32FindData
		{
			/// <summary>
			/// ファイル属性
			/// </summary>
			public int FileAttributes;

			/// <summary>
			/// ファイルの作成日時（下位バイト）
			/// </summary>
			public uint creationTime_lowDateTime;

			/// <summary>
			/// ファイルの作成日時（上位バイト）
			/// </summary>
			public uint creationTime_highDateTime;

			/// <summary>
			/// 最終アクセス日時（下位バイト）
			/// ファイルにアクセスされた時に、なんらかの方法によって
			/// 現在の値を設定し
			/// てください
			/// </summary>
			public uint lastAccessTime_lowDateTime;

			/// <summary>
			/// 最終アクセス日時（上位バイト）
			/// ファイルにアクセスされた時に、なんらかの方法によって現在の
			/// 値を設定してください
			/// </summary>
			public uint lastAccessTime_highDateTime;

			/// <summary>
			/// 最終の書き込み日時（下位バイト）
			/// ファイルの作成時、または最後に書き込み、書き込み用に
			/// 開かれた時は毎回、なんらかの方法によって現在の値を設定してくだ
			/// さい。
			/// </summary>
			public uint lastWriteTime_lowDateTime;

			/// <summary>
			/// 最終の書き込み日時（上位バイト）
			/// ファイルの作成時、または最後に書き込み、書き込み用に
			/// 開かれた時は毎回、なんらかの方法によって現在の値を設定してくだ
			/// さい
			/// </summary>
			public uint lastWriteTime_highDateTime;

			/// <summary>
			/// 上位ファイルサイズ
			/// </summary>
			public uint nFileSizeHigh;

			/// <summary>
			/// 下位ファイルサイズ
			/// </summary>
			public uint nFileSizeLow;
			
			/// <summary>
			/// 予約済み
			/// </summary>
			public int dwReserved0;

			/// <summary>
			/// 予約済み
			/// </summary>
			public int dwReserved1;

			/// <summary>
			/// 区切り文字を含めたファイル名
			/// </summary>
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=260)]
			public string fileName;

			/// <summary>
			/// Fixed 14-character inline buffer for the short file name. Field order and the
			/// SizeConst values fix the byte layout that FindFirstFile and FindNextFile fill by
			/// reference, so neither may change.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=14)]
			public string alternateFileName;   
		}
		#endregion

		#region 静的メンバ

		// インバリッド ハンドル
		static private int INVALID_HANDLE_VALUE = -1;

		/// <summary>WriteFile等の非同期エラー用</summary>
		static public int ERROR_IO_PENDING = 997;

		/// <summary>
		/// Animate Message
		/// </summary>
		public static readonly int ACM_OPEN;

		/// <summary>time_t の基準日時</summary>
		private static System.DateTime C_BASE_DATE = new System.DateTime(1970, 1, 1, 0, 0, 0);

		#endregion

		#region static Win32API
		/// <summary>
		/// ファイルを開いてディスク上のファイルにアクセスするための、通信リ
		/// ソースのハンドルを作成する
		/// </summary>
		/// <param name="strFileName">作成、または開くファイルまたはデバイスの名前</param>
		/// <param name="eDesiredAccess">ファイルへのアクセスタイプ</param>
		/// <param name="eShareMode">ファイルの共有方法</param>
		/// <param name="eCreationDisposition">ファイルが存在するか存在しない
		/// かの動作を決める</param>
		/// <param name="eFlagsAndAttributes">ファイル属性</param>
		/// <param name="hTemplateFile">テンプレートファイルへのハンドル</param>
		/// <returns>戻り値が INVALID_HANDLE_VALUE の場合はエラー</returns>
		static public IntPtr CreateFile(
			string strFileName,
			GenericRights eDesiredAccess,
			ShareMode eShareMode,
			CreationDisposition eCreationDisposition,
			FileAttributes eFlagsAndAttributes,
			IntPtr hTemplateFile)
		{
			// Passes 0 in the security-attributes slot, which the native call receives as a null
			// pointer, so no security attributes are supplied. On failure the result is
			// INVALID_HANDLE_VALUE, which IsValidHandle detects.
			return CreateFile(
				strFileName,
				(uint)eDesiredAccess,
				(int)eShareMode,
				0,
				(int)eCreationDisposition,
				(int)eFlagsAndAttributes,
				hTemplateFile);
		}

		/// <summary>
		/// ファイルを開いてディスク上のファイルにアクセスするための、通信リ
		/// ソースのハンドルを作成する
		/// </summary>
		/// <param name="strFileName">作成、または開くファイルまたはデバイスの名前</param>
		/// <param name="eDesiredAccess">ファイルへのアクセスタイプ</param>
		/// <param name="eShareMode">ファイルの共有方法</param>
		/// <param name="lpSecurityAttributes">ファイルに設定するセキュリテ
		/// ィ記述子 NULL、ハンドルが継承されないように設定する場合に指定する</param>
		/// <param name="eCreationDisposition">ファイルが存在するか存在しない
		/// かの動作を決める</param>
		/// <param name="eFlagsAndAttributes">ファイル属性</param>
		/// <param name="hTemplateFile">テンプレートファイルへのハンドル</param>
		/// <returns>戻り値が INVALID_HANDLE_VALUE の場合はエラー</returns>
		static public IntPtr CreateFile(
			string strFileName,
			GenericRights eDesiredAccess,
			ShareMode eShareMode,
			ref SecurityAttributes lpSecurityAttributes,
			CreationDisposition eCreationDisposition,
			FileAttributes eFlagsAndAttributes,
			IntPtr hTemplateFile)
		{
			// Same enum-to-integer casts as the overload above, but passes the caller's
			// SecurityAttributes by reference, so whatever the native call writes into it comes
			// back to the caller.
			return CreateFile(
				strFileName,
				(uint)eDesiredAccess,
				(int)eShareMode,
				ref lpSecurityAttributes,
				(int)eCreationDisposition,
				(int)eFlagsAndAttributes,
				hTemplateFile);
		}
		#endregion
	
		#region WriteFile
		/// <summary>
		/// ファイルまたは入出力デバイスに書き込みます
		/// </summary>
		/// <param name="hFile">ファイルデバイスのハンドル</param>
		/// <param name="lpBuffer">ファイルデバイスに書き込むデータを保
		/// 持しているバッファへのポインタ</param>
		/// <param name="nNumberOfBytesToWrite">ファイルデバイスに書き
		/// 込む文字の数</param>
		/// <param name="lpNumberOfBytesWritten">実際に書き込まれた文字数</param>
		static public bool WriteFile(
			IntPtr hFile,
			byte[] lpBuffer,
			int nNumberOfBytesToWrite,
			ref int lpNumberOfBytesWritten)
		{
			// Passes 0 in place of the OVERLAPPED pointer, so the call runs without an OVERLAPPED
			// structure and the count of bytes actually written comes back through
			// lpNumberOfBytesWritten.
			return WriteFile(
				hFile,
				lpBuffer,
				nNumberOfBytesToWrite,
				ref lpNumberOfBytesWritten,
				0);
		}
		#endregion

		#region ReadFile
		/// <summary>
		/// ファイルデバイスからデータを読み込みます
		/// </summary>
		/// <param name="hFile">ファイルデバイスのハンドル</param>
		/// <param name="lpBuffer">ファイルデバイスから読み込んだデータを
		/// 格納するバッファへのポインタ</param>
		/// <param name="nNumberOfBytesToRead">ファイルデバイスから読み込む文
		/// 字の数</param>
		/// <param name="lpNumberOfBytesRead">実際に読み込まれた文字数</param>
		static public bool ReadFile(
			IntPtr hFile,
			byte[] lpBuffer,
			int nNumberOfBytesToRead,
			ref int lpNumberOfBytesRead)
		{
			// Passes 0 in place of the OVERLAPPED pointer; the count of bytes actually read comes
			// back through lpNumberOfBytesRead and may be lower than nNumberOfBytesToRead.
			return ReadFile(
				hFile,
				lpBuffer,
				nNumberOfBytesToRead,
				ref lpNumberOfBytesRead,
				0);
		}
		#endregion

		#region HasOverlappedIoCompleted
		/// <summary>
		///与されたオーバラップトI/O オペレーションが終わったかどうかを、 OVERLAPPED構
		///造体の情報を元に判断する。
		/// </summary>
		/// <param name="objOverlapped">NativeOverlapped 構造体へのポインタ</param>
		static public bool HasOverlappedIoCompleted(ref NativeOverlapped objOverlapped)
		{
			// Completed means InternalLow holds anything but Status.Pending. Every other value, an error
			// status included, counts as completed, so this shows only that the operation is no
			// longer pending, not that it succeeded.
			return objOverlapped.InternalLow != (IntPtr)(int)Status.Pending;
		}
		#endregion
		
		#region FindFirstFile
		/// <summary>
		/// FindFirstFile
		/// </summary>
		static public IntPtr FindFirstFile(string strFileName, ref FindData objFindData)
		{
			// Fills a fresh native struct and then converts it, so objFindData is always replaced,
			// even when no file matches and the returned handle is INVALID_HANDLE_VALUE; in that
			// case the FindData is built from a default struct.
			Win32FindData tmpFindData	= new Win32FindData();
			IntPtr	retvalue = FindFirstFile(strFileName, ref tmpFindData);
			objFindData		= new FindData(tmpFindData);
			
			return retvalue;
		}
		#endregion

		#region FindNextFile
		/// <summary>
		/// Continues a search that FindFirstFile started with hFindFile; like that wrapper, it
		/// replaces objFindData whether or not another file was found, so check the returned bool
		/// before using the data.
		/// </summary>
		static public bool FindNextFile(IntPtr hFindFile, ref FindData objFindData)
		{
			Win32FindData tmpFindData	= new Win32FindData();
			bool retvalue = FindNextFile(hFindFile, ref tmpFindData);
			objFindData		= new FindData(tmpFindData);

			return retvalue;
		}
		#endregion

		#region GetSystemMetrics 用
		/// <summary>
		/// GetSystemMetrics - システム構成の設定又は、項目サイズを秩序だった方法で
		///								情報をとってきます。
		/// </summary>
		static public int GetSystemMetrics(SystemMetrics eSystemMetrics)
		{
			// Casts the SystemMetrics enum to the integer index that the private native
			// GetSystemMetrics takes and returns its result unchanged.
			return GetSystemMetrics((int)eSystemMetrics);
		}
		#endregion

		#region IsValidHandle
		/// <summary>
		/// The Value of the Handle is valid or not.
		/// </summary>
		static public bool IsValidHandle(IntPtr hHandle)
		{
			// Only -1 counts as invalid; IntPtr.Zero passes this check, so it fits the results of
			// CreateFile and FindFirstFile but not of calls that report failure with a zero
			// handle.
			return hHandle != (IntPtr)INVALID_HANDLE_VALUE;
		}
		#endregion

		#region DateTime/time_t 相互変換
		/// <summary>
		/// time_t から DateTime へ変換する
		/// </summary>
		static public System.DateTime GetDateTimeFromTimeT(uint time_t)
		{
			// Adds the seconds to 1970-01-01 00:00:00; for example, 90 gives 1970-01-01 00:01:30.
			// The result's DateTimeKind is Unspecified.
			return C_BASE_DATE.AddSeconds(time_t);
		}

		/// <summary>
		/// DateTime から time_t へ変換する
		/// </summary>
		static public uint GetTimeTFromDateTime(System.DateTime dtValue)
		{
			// The difference is computed from ticks alone, so a DateTime is treated as the same
			// wall-clock time whatever its Kind.
			System.TimeSpan tsSpan = (dtValue - C_BASE_DATE);
			// The cast drops fractional seconds; for example, 1970-01-01 00:01:30.7 gives 90.7
			// seconds and returns 90.
			return (uint)tsSpan.TotalSeconds;
		}
		#endregion

		#region int型を合成する　引数は 低位(リトルエンディアン)と高位
		static public int MakeLong( int lo, int hi )
		{
			// The low 16 bits of lo fill bits 0 to 15, and hi is cut to a signed 16-bit value and
			// shifted into bits 16 to 31. For example, lo 0x12345 and hi 2 give 0x2345 | 0x20000 =
			// 0x22345; hi -1 sets the top 16 bits and makes the result negative.
			return (lo & 0xffff) | ((short)hi << 16);
		}
		#endregion

		// static constructor
		static Win32API()
		{
			// SystemDefaultCharSize is 1 on ANSI systems and 2 on Unicode ones, so ACM_OPEN
			// matches the CharSet.Auto marshaling of the SendMessage string overload used to pass
			// a file name to the animation control.
			if( System.Runtime.InteropServices.Marshal.SystemDefaultCharSize == 1 ) //ANSI
				ACM_OPEN = (int)ACM_OPENA;
			else // UNICODE
				ACM_OPEN = (int)ACM_OPENW;
		}
	}
}
