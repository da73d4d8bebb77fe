// Test helper: the game's server stand-in, started in-process on a free port for a test class.
using System.Threading.Tasks;
using GameServer;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace Tests
{
    public sealed class ServerFixture : IAsyncLifetime
    {
        public WebApplication App { get; private set; }
        public string Url { get; private set; }

        public async Task InitializeAsync() {
            App = await GameServerApp.StartAsync();
            Url = GameServerApp.BoundUrl(App);
        }

        public async Task DisposeAsync() {
            await App.StopAsync();
            await App.DisposeAsync();
        }
    }
}
