using System;
using System.IO;
using Dapper;
using Microsoft.Data.Sqlite;
using Odyssey.WPF.Common.Models;

namespace Odyssey.WPF.Common.Services.Database;

public partial class DataDatabaseService
{
    private readonly string _dbPath;
    private string ConnectionString => $"Data Source={_dbPath}";

    public DataDatabaseService()
    {
        DefaultTypeMap.MatchNamesWithUnderscores = true;
        var appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        var odysseyDir = Path.Combine(appData, "OdysseyEnglish");
        Directory.CreateDirectory(odysseyDir);
        _dbPath = Path.Combine(odysseyDir, "odyssey_data.db");
    }
}
