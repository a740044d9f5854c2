/*
 * Do-nothing methods taking zero to five generic arguments, usable as default delegates such as
 * the fallback in ActionMap.
 */
namespace BrivaTia
{
    public static class EmptyAction
    {
        public static void Nop()
        {
        }
        public static void Nop<T1>(T1 a)
        {
        }
        public static void Nop<T1, T2>(T1 a, T2 b)
        {
        }
        public static void Nop<T1, T2, T3>(T1 a, T2 b, T3 c)
        {
        }
        public static void Nop<T1, T2, T3, T4>(T1 a, T2 b, T3 c, T4 d)
        {
        }
        public static void Nop<T1, T2, T3, T4, T5>(T1 a, T2 b, T3 c, T4 d, T5 e)
        {
        }
    }
}
