// Stand-in game server for the game's API: `dotnet run --project stubs/GameServer -- --urls http://127.0.0.1:5080`.
GameServer.GameServerHost.Build(args).Run();
