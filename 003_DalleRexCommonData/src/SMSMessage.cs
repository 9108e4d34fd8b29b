using DalleRex.CommonLib;

namespace DalleRex.CommonData
{
    /// <summary>
    /// Common message structure. Indicates where to send information to.
    /// </summary>
    public abstract class SMSMessage : MessageBase
    {
        
        /// <summary>
        /// Phone number who should receive message
        /// </summary>
        public PhoneNumber PhoneNumber
        {
            get { return (PhoneNumber)Destination; }
        }

        /// <summary>
        /// Creates a new SMSMessage to be transmitted to the given phone number
        /// </summary>
        /// <param name="phonenumber"></param>
        public SMSMessage(PhoneNumber phonenumber)
        {
            this.Destination = phonenumber;
        }
    }

    /// <summary>
    /// Strongly typed SMS message containing content of given type
    /// </summary>
    /// <typeparam name="T_Data"></typeparam>
    public abstract class SMSMessage<T_Data> : SMSMessage
    {

        public new T_Data Content
        {
            get
            {
                return (T_Data)base.Content;
            }
            set
            {
                base.Content = value;
            }
        }

        public SMSMessage(PhoneNumber phoneNumber) : base(phoneNumber)
        {
        }
    }

    /// <summary>
    /// Strongly typed binary message
    /// </summary>
    public class SMSBinaryMessage : SMSMessage<byte[]>
    {

        public SMSBinaryMessage(PhoneNumber phoneNumber, byte[] message)
            : base(phoneNumber)
        {
            Content = message;
        }

        public SMSBinaryMessage(string phoneNumber, byte[] message)
            : this(new PhoneNumber(phoneNumber), message)
        {
        }

    }
}
