namespace Services.Common
{
    /// <summary>
    /// A result that holds the message of an operation that failed.
    /// </summary>
    public class OperationResultSingleMessage<T>
    {
        public T Message { get; set; }

        public OperationResultSingleMessage(T message)
        {
            Message = message;
        }
    }
}
