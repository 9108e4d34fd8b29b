/*
 * Shows standard message boxes through static Show overloads. The overloads taking a Form or no
 * owner end in one private Show, which, when M_FormTop is set and the caller is on another thread,
 * runs the call on that form's thread with Invoke and hands back the result. The IWin32Window
 * overloads show the box directly on the calling thread. The IWin32Window overloads and ThreadProc
 * also store the result in one static field that every caller and instance shares.
 */
using System.Windows.Forms;

namespace DalleRex.CommonLib
{
	/// <summary>
	/// メッセージボックスを表示する。
	/// 別スレッドから呼び出された場合は M_FormTop のスレッドで表示する。
	/// </summary>
	public class ModelessMessageBox
	{
		// メッセージダイアログボックスの宣言
		#region Declare

		private readonly string m_strMessage = "";

		/// <summary>
		/// Like the message field above, these readonly fields are set only by the private
		/// constructor and are read only by ThreadProc.
		/// </summary>
		private readonly string m_strCaption = "";

		private readonly IWin32Window m_owner;

		private readonly MessageBoxButtons m_buttons;

		private readonly MessageBoxIcon m_icon;

		private readonly MessageBoxDefaultButton m_defaultButton;

		/// <summary>
		/// ダイアログ表示に使用するトップフォーム
		/// </summary>
		public static Form M_FormTop;

		#endregion

		#region public メソッド
		/// <summary>
		/// メッセージボタンを表示するメソッド
		/// </summary>
		/// <param name="message"></param>
		/// <returns></returns>
		public static DialogResult Show(string message)
		{
			// Passing null as the owner resolves to the private Form overload, since Form is more
			// specific than IWin32Window, so the string-only overloads also get the M_FormTop
			// thread marshaling.
			return Show(null, message, "", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
		}

		/// <summary>
		/// メッセージボタンを表示するメソッド
		/// </summary>
		/// <param name="message"></param>
		/// <param name="title"></param>
		/// <returns></returns>
		public static DialogResult Show(string message, string title)
		{
			return Show(null, message, title, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
		}

		/// <summary>
		/// メッセージボタンを表示するメソッド
		/// </summary>
		/// <param name="message"></param>
		/// <param name="title"></param>
		/// <param name="buttons"></param>
		/// <returns></returns>
		public static DialogResult Show(
			string message, 
			string title, 
			MessageBoxButtons buttons)
		{
			return Show(null, message, title, buttons, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
		}

		/// <summary>
		/// メッセージボタンを表示するメソッド
		/// </summary>
		/// <param name="message"></param>
		/// <param name="title"></param>
		/// <param name="buttons"></param>
		/// <param name="icon"></param>
		/// <returns></returns>
		public static DialogResult Show(
			string message, 
			string title, 
			MessageBoxButtons buttons, 
			MessageBoxIcon icon
			)
		{
			return Show(null, message, title, buttons, icon, MessageBoxDefaultButton.Button1);
		}

		/// <summary>
		/// メッセージボタンを表示するメソッド
		/// </summary>
		/// <param name="message"></param>
		/// <param name="title"></param>
		/// <param name="buttons"></param>
		/// <param name="icon"></param>
		/// <param name="defaultButton"></param>
		/// <returns></returns>
		public static DialogResult Show(
			string message, 
			string title, 
			MessageBoxButtons buttons, 
			MessageBoxIcon icon, 
			MessageBoxDefaultButton defaultButton
			)
		{
			return Show(null, message, title, buttons, icon, defaultButton);
		}
		#endregion

		#region メソッド
		/// <summary>
		/// メッセージボタンを表示するメソッド
		/// </summary>
		/// <param name="form"></param>
		/// <param name="message"></param>
		/// <param name="title"></param>
		/// <returns></returns>
		public static DialogResult Show(Form form, string message, string title)
		{
			return Show(form, message, title, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
		}

		/// <summary>
		/// メッセージボタンを表示するメソッド
		/// </summary>
		/// <param name="form"></param>
		/// <param name="message"></param>
		/// <returns></returns>
		public static DialogResult Show(Form form, string message)
		{
			return Show(form, message, "", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
		}

		/// <summary>
		/// メッセージボタンを表示するメソッド
		/// </summary>
		/// <param name="form"></param>
		/// <param name="message"></param>
		/// <param name="title"></param>
		/// <param name="buttons"></param>
		/// <returns></returns>
		public static DialogResult Show(Form form, string message, string title, MessageBoxButtons buttons)
		{
			return Show(form, message, title, buttons, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
		}

		// デリゲート
		private delegate DialogResult ShowDelegate(
			Form form, 
			string message, 
			string title,
			MessageBoxButtons buttons, 
			MessageBoxIcon icon, 
			MessageBoxDefaultButton defaultButton);

		/// <summary>
		/// メッセージボタンを表示するメソッド
		/// </summary>
		/// <param name="form"></param>
		/// <param name="message"></param>
		/// <param name="title"></param>
		/// <param name="buttons"></param>
		/// <param name="icon"></param>
		/// <param name="defaultButton"></param>
		/// <returns></returns>
		private static DialogResult Show(
			Form form, 
			string message, 
			string title,
			MessageBoxButtons buttons, 
			MessageBoxIcon icon, 
			MessageBoxDefaultButton defaultButton)
		{
			// This default is never returned: the Invoke branch overwrites it and both other
			// branches return directly.
			DialogResult Result = DialogResult.OK;

			// Any thread may set M_FormTop. When it is null, or the caller already runs on its
			// thread, the box is shown on the calling thread.
			if ( M_FormTop != null && M_FormTop.InvokeRequired )
			{
			  // Invoke blocks the calling thread until the user closes the box. The nested call
			  // runs on M_FormTop's thread, where InvokeRequired is false, so it does not recurse
			  // again.
			  Result = (DialogResult)M_FormTop.Invoke(new ShowDelegate(Show), form,message, title, buttons, icon, defaultButton);
			}
			else
			{
			// 送信先のフォームがない場合と、送信先が存在する場合
				if (form == null)
				{
					// Without a form the box has no owner window.
					return MessageBox.Show(message, title, buttons, icon, defaultButton);
				}
				else
				{
					return MessageBox.Show(form, message, title, buttons, icon, defaultButton);
				}
			}
			return Result;
		}

		/// <summary>
		/// constructor
		/// </summary>
		/// <param name="strMessage">メッセージ</param>
		/// <param name="strCaption">タイトル</param>
		/// <param name="buttons">メッセージボタン</param>
		/// <param name="icon">アイコン</param>
		public ModelessMessageBox(
			string strMessage,
			string strCaption,
			MessageBoxButtons buttons,
			MessageBoxIcon icon)
		{
		}


		/// <summary>
		/// constructor
		/// ダイアログを表示するフォームを保持しておく
		/// </summary>
		/// <param name="owner">若干説明をすると、C#ではウインドウクラス所属のメソッドに
		/// ウインドウの情報（どのウインドウなのか）が渡されない。
		/// そのため、自分自身のウィンドウの情報を渡してあげる(thisを代入する)ことにより、
		/// 親ウィンドウと子ウィンドウの関係を持たせている。</param>
		/// <param name="strMessage">メッセージ</param>
		/// <param name="strCaption">タイトル</param>
		/// <param name="buttons">メッセージボタン</param>
		/// <param name="icon">アイコン</param>
		/// <param name="defaultButton"></param>
		private ModelessMessageBox(
			IWin32Window owner,
			string strMessage,
			string strCaption,
			MessageBoxButtons buttons,
			MessageBoxIcon icon,
			MessageBoxDefaultButton defaultButton)
		{

			// The readonly fields can be assigned only here, which fixes each instance's dialog
			// settings for its lifetime.
			m_strMessage	= strMessage;
			m_strCaption	= strCaption;

			m_owner			= owner;
			m_buttons		= buttons;
			m_icon			= icon;
			m_defaultButton	= defaultButton;
		}

		/// <summary>
		/// ダイアログを表示する処理。
		/// 新規スレッドで起動させる処理なため、関数名はThreadProc。
		/// </summary>
		public	void ThreadProc()
		{
			// Writes the shared static result, so when several instances run, only the last box to
			// close remains in m_eDialogResult.
			m_eDialogResult = MessageBox.Show(m_owner, m_strMessage, m_strCaption, m_buttons, m_icon, m_defaultButton);
		}

		/// <summary>
		/// メッセージ・ダイアログ・ボックスを表示します
		/// Dialogを開く前に、オーナー Form を残すべき
		/// 変数を用意します。
		/// </summary>
		/// <param name="owner"></param>
		/// <param name="strMessage"></param>
		/// <returns></returns>
		public static DialogResult Show(IWin32Window owner, string strMessage)
		{
			// An empty caption, only an OK button and no icon are filled in before the full
			// IWin32Window overload is called.
			return Show(owner, strMessage, "", MessageBoxButtons.OK, MessageBoxIcon.None);
		}

		/// <summary>
		/// メッセージ・ダイアログ・ボックスを表示します
		/// Dialogを開く前に、オーナー Form を残すべき
		/// 変数を用意します。
		/// </summary>
		/// <param name="owner"></param>
		/// <param name="strMessage"></param>
		/// <param name="strCaption"></param>
		/// <param name="buttons"></param>
		/// <param name="icon"></param>
		/// <returns></returns>
		public static DialogResult Show(IWin32Window owner, string strMessage, string strCaption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return Show(owner, strMessage, strCaption, buttons, icon, MessageBoxDefaultButton.Button1);
		}

		/// <summary>
		/// メッセージ・ダイアログ・ボックスを表示します
		/// Dialogを開く前に、オーナー Form を残すべき
		/// 変数を用意します。
		/// </summary>
		/// <param name="owner"></param>
		/// <param name="strMessage"></param>
		/// <param name="strCaption"></param>
		/// <param name="buttons"></param>
		/// <param name="icon"></param>
		/// <param name="defaultButton"></param>
		/// <returns></returns>
		public static DialogResult Show(IWin32Window owner, string strMessage, string strCaption, 
			MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
		{
			// The instance is only constructed; the box below is shown directly with the
			// arguments, not through ThreadProc.
			ModelessMessageBox cls						= new ModelessMessageBox(
				owner, 
				strMessage,
				strCaption,
				buttons,
				icon,
				defaultButton
				);
			// Shown on the calling thread without checking M_FormTop, and the choice is kept in
			// the shared static field before it is returned.
			m_eDialogResult								= MessageBox.Show(owner, strMessage,
				strCaption,
				buttons,
				icon,
				defaultButton
				);

			return m_eDialogResult;
		}

		#endregion

		#region パラメータ
		/// <summary>
		/// 最後に表示したダイアログの結果
		/// </summary>
		private static DialogResult m_eDialogResult		= DialogResult.Cancel;
		#endregion
	}
}
