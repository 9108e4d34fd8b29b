/*
 * Abstract base for response data, holding a transducer type that starts as Unknown.
 */
namespace DalleRex.CommonData
{
    public abstract class MultiTransducerResponseData
    {
        public TransducerType TransducerType = TransducerType.Unknown;

        protected MultiTransducerResponseData()
        {
        }
    }
}
