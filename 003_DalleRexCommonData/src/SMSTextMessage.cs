/*
 * An SMS message whose content is plain text; the string-number constructor wraps the number in a
 * PhoneNumber and passes it to the other constructor.
 */
using System;
using DalleRex.CommonLib;

namespace DalleRex.CommonData
{
    public class SMSTextMessage : SMSMessage<string>
	{
        public SMSTextMessage(PhoneNumber phoneNumber, string message)
            : base(phoneNumber)
        {
            Content = message;
        }

        public SMSTextMessage(String phoneNumber, string message) :
            this(new PhoneNumber(phoneNumber), message)
        {
        }
	}
}
