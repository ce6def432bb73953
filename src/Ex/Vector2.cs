/*
 * Generic pair holding x and y of any type.
 */
namespace Ex
{
    public struct Vector2<T>
    {
        public T x;
        public T y;

        public Vector2(T x, T y)
        {
            this.x = x;
            this.y = y;
        }
    }
}
