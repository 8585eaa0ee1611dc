// Stand-in for the Fenneria backend server: `dotnet run --project stubs/Fenneria.Api` serves it on http://127.0.0.1:5100/.
Fenneria.Api.ApiServer.Build(args).Run();
