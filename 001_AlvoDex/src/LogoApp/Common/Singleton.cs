/*
 * Gives each closed derived type one shared instance, created through new() when its static field
 * initializes.
 */
namespace AlvoDex.LogoApp.Common
{
    public abstract class Singleton<instanceType>
   where instanceType : new()
    {
        private static readonly instanceType fInstance = new instanceType();

        public static instanceType Instance()
        {
            return fInstance;
        }
    }
}
