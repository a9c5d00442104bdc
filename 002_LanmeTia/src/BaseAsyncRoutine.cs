/*
 * Base for routines that set Result up front and expose an enumerator that ends immediately.
 */
namespace LanmeTia
{
    public abstract class BaseAsyncRoutine<T> : System.Collections.IEnumerator
    {

        /// <summary>
        /// 結果
        /// </summary>
        public T Result { get; protected set; }


        public object Current
        {
            get
            {

                return null;
            }
        }

        /// <summary>
        /// Always false, so a caller stepping it sees no steps and Current stays null.
        /// </summary>
        public bool MoveNext()
        {
            return false;
        }

        public void Reset() { }

    }
}
