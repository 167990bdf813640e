/*
 * Marks a failed operation; Message carries the error, usually its text.
 */
namespace Services.Common
{
    public class Failure<T> : OperationResultSingleMessage<T>
    {
        public Failure(T message) : base(message)
        {
        }
    }
}
