/*
 * Builds the Autofac container the Android app resolves its services from and makes it
 * AppContainer.Container once Setup has run. Device reachability, storage and the HTTP caller are
 * each shared as one instance, while the business services are built anew on every resolve.
 */
using Autofac;
using ElsaVel.BusinessLogic.Http;
using ElsaVel.BusinessLogic.Http.Interfaces;
using ElsaVel.BusinessLogic.Services;
using ElsaVel.BusinessLogic.Setup;
using ElsaVel.BusinessLogic.Storage.Interfaces;
using ElsaVel.Droid.Services;

namespace ElsaVel.Droid.Setup
{
    public static class AppSetup
    {
        public static void Setup()
        {
            var builder = new ContainerBuilder();

            // With SingleInstance, every resolve, including those made by the services below, gets
            // the same object for the container's life.
            builder.RegisterType<Reachability>().As<IReachability>().SingleInstance();
            builder.RegisterType<StorageProvider>().As<IStorageProvider>().SingleInstance();
            builder.RegisterType<HttpCaller>().As<IHttpCaller>().SingleInstance();

            // the services resolve each other in their constructors and read the stored data then: a new one each time
            builder.RegisterType<UserService>().As<IUserService>().InstancePerDependency();
            builder.RegisterType<SyncService>().As<ISyncService>().InstancePerDependency();
            builder.RegisterType<RoundService>().As<IRoundService>().InstancePerDependency();
            builder.RegisterType<TeamService>().As<ITeamService>().InstancePerDependency();
            builder.RegisterType<TrophyService>().As<ITrophyService>().InstancePerDependency();
            builder.RegisterType<MarginRangeService>().As<IMarginRangeService>().InstancePerDependency();

            AppContainer.Container = builder.Build();
        }
    }
}
