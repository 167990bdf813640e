/*
 * A failure result in Models.Common that carries a message, like Services.Common.Failure.
 */
using Services.Common;

namespace Models.Common
{
    public class Failed<T> : OperationResultSingleMessage<T>
    {
        public Failed(T message) : base(message)
        {
        }
    }
}
