namespace Services.Common
{
    /// <summary>
    /// A result that holds the object an operation gave.
    /// </summary>
    public class OperationResultWithObject<T>
    {
        public T Result { get; set; }

        public OperationResultWithObject(T result)
        {
            Result = result;
        }
    }
}
