/*
 * Marks a successful operation; Result holds the entity or list returned.
 */
namespace Services.Common
{
    public class Success<T> : OperationResultWithObject<T>
    {
        public Success(T result) : base(result)
        {
        }
    }
}
