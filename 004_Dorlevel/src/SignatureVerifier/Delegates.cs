/*
 * Declares generic delegate shapes nested in one class: Func returns a value and Proc returns
 * nothing, each taking zero to six arguments, such as the five-argument Proc that file matching
 * uses for its callback.
 */
namespace SignatureVerifier
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class Delegates
    {
        /// <summary>
        /// X, the first type parameter, is the return type; arguments follow in order A to F.
        /// </summary>
        public delegate X Func<X>();
        public delegate X Func<X, A>(A a);
        public delegate X Func<X, A, B>(A a, B b);
        public delegate X Func<X, A, B, C>(A a, B b, C c);
        public delegate X Func<X, A, B, C, D>(A a, B b, C c, D d);
        public delegate X Func<X, A, B, C, D, E>(A a, B b, C c, D d, E e);

        public delegate X Func<X, A, B, C, D, E, F>(A a, B b, C c, D d, E e, F f);

        public delegate void Proc();
        public delegate void Proc<A>(A a);
        public delegate void Proc<A, B>(A a, B b);
        public delegate void Proc<A, B, C>(A a, B b, C c);
        public delegate void Proc<A, B, C, D>(A a, B b, C c, D d);
        public delegate void Proc<A, B, C, D, E>(A a, B b, C c, D d, E e);

        public delegate void Proc<A, B, C, D, E, F>(A a, B b, C c, D d, E e, F f);
    }
}
