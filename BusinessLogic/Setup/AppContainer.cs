/*
 * Holds the shared Autofac container that service constructors resolve dependencies from, so it
 * must be set before any of them is built.
 */
using Autofac;

namespace ElsaVel.BusinessLogic.Setup
{
    public static class AppContainer
    {
        public static IContainer Container { get; set; }
    }
}
