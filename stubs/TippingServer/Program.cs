// Stand-in of the game's server: starts it, e.g. `dotnet run --project stubs/TippingServer -- --urls http://127.0.0.1:5080`.
namespace TippingServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Server.Build(args).Run();
        }
    }
}
