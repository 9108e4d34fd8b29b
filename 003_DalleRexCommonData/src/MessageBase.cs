namespace DalleRex.CommonData
{
  public abstract class MessageBase
  {
    protected virtual object Destination { get; set; }
    protected virtual object Content { get; set; }
  } // End Class
} // End Namespace
