using System;
using System.Windows.Forms;
using System.Threading;
using Valmebex.Utilities;

namespace DalleRex.CommonLib
{
	/// <summary>
	/// Common methods and variables to allow keypress validation for editboxes.
	/// </summary>
	public class PWKeyPress
	{
		public PWKeyPress()
		{
		}

		/// <summary>
		/// Determines whether the keypress for the specified object is valid
		/// </summary>
		/// <param name="a_objComboBox"></param>
		/// <param name="a_chrKeyPress"></param>
		/// <returns>False if the key is allowed</returns>
		public static bool Validate(ComboBox a_objComboBox, char a_chrKeyPress)
		{
			return Validate(a_objComboBox.Text, a_chrKeyPress, true);
		}

		/// <summary>
		/// Determines whether the keypress is valid.
		/// </summary>
		/// <param name="a_objTextBox"></param>
		/// <param name="a_chrKeyPress"></param>
		public static bool Validate(TextBox a_objTextBox, char a_chrKeyPress)
		{
			return Validate(a_objTextBox.Text, a_chrKeyPress, true);
		}

		/// <summary>
		/// Determines whether the keypress is valid.
		/// </summary>
		/// <param name="a_strText"></param>
		/// <param name="a_chrKeyPress"></param>
		public static bool Validate(string a_strText, char a_chrKeyPress)
		{
			return Validate(a_strText, a_chrKeyPress, true);
		}

		/// <summary>
		/// Determines whether the keypress is valid.
		/// </summary>
		/// <param name="a_strText"></param>
		/// <param name="a_chrKeyPress"></param>
		/// <param name="bFloat"></param>
		public static bool Validate(string a_strText, char a_chrKeyPress, bool bFloat)
		{
			bool bIsGood = true;
			char chrDecimalSep = (char)Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];

            string setOfAllowedNumbers = "-\b1234567890";
			if(bFloat)
				setOfAllowedNumbers = chrDecimalSep + setOfAllowedNumbers;
			
			bool blnDecFound = (a_strText.IndexOf(chrDecimalSep) == -1) ? false: true;
			bool blnMinusFound = (a_strText.IndexOf('-') == -1) ? false : true;
			int iOffset = 1;
			
			if (blnDecFound && bFloat)
			{
				setOfAllowedNumbers = setOfAllowedNumbers.Remove(0,iOffset);
				iOffset--;
			}

			if(blnMinusFound)
			{
				setOfAllowedNumbers = setOfAllowedNumbers.Replace("-","");
			}
			
			
			foreach (char chrAllowed in setOfAllowedNumbers.ToCharArray())
			{
                if (a_chrKeyPress == chrAllowed)
                {
                    bIsGood = false;
                }
			}//end foreach

			if(a_chrKeyPress == (char)8)
				bIsGood = false;
 
			return bIsGood;
		}

		public static bool ValidatePhoneNumber(char a_chrKeyPress)
		{
			bool bIsGood = true;
			string setOfAllowedNumbers = "-\b1234567890,";
			
			foreach (char chrAllowed in setOfAllowedNumbers.ToCharArray())
			{
				if(a_chrKeyPress == chrAllowed)
				{
					bIsGood = false;
				}
			}//end foreach

			return bIsGood;
		}
		
		/// <summary>
		/// Determines whether the keypress is valid.
		/// </summary>
		/// <param name="a_chrKeyPress"></param>
		public static bool ValidateFileName(char a_chrKeyPress)
		{
			bool bIsGood=true;
			char[] restrictedChars = {'\\','/',':','*','?','"','<','>','|'};

			foreach(char chrRestricted in restrictedChars)
			{
				if(chrRestricted == a_chrKeyPress)
				{
					bIsGood = false;
					break;
				}
			}//end foreach
			
			return bIsGood;
		}

        public static bool CopyPasteTextBox(object sender, KeyEventArgs e)
        {
            if (e.Control)
            {
                switch (e.KeyCode)
                {
                        //copy
                    case Keys.C:
                        // the clipboard takes no empty text, so with nothing selected nothing is copied
                        if (((TextBox)sender).SelectedText.Length > 0)
                            Clipboard.SetText(((TextBox)sender).SelectedText);
                        
                        e.Handled = true;

                        break;
                        //paste
                    case Keys.V:
                        e.Handled = true;
                        if (Clipboard.GetText().Length == 0)
                            break;
                        int i = Clipboard.GetText()[0] == '+' ? 1 : 0;
                            
                        //first chack to see if it is a valid number
                        for(; i < Clipboard.GetText().Length; i++)
                        {
                            if (ValidatePhoneNumber((char)Clipboard.GetText().ToCharArray().GetValue(i)) == true)
                                return false;
                        }
                        
                        ((TextBox)sender).SelectedText = Clipboard.GetText();

                        break;
                }
                return true;
            }

            return false;
        }
	}
}
