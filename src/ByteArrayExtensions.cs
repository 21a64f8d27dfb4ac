/*
 * Shifts an array's bytes one slot left, dropping the first and storing the new byte last.
 */
namespace Communication
{
    public static class ByteArrayExtensions
    {
        public static void Push(this byte[] arr, byte newValue)
        {
            for (int c = 0; c < arr.Length - 1; c++)
                arr[c] = arr[c + 1];

            arr[arr.Length - 1] = newValue;
        }
    }
}
