/*
 * Builds the path of a SQLite data file in the app data folder and exposes its connection string,
 * turning on Dapper's underscore name matching when constructed.
 */
using System;
using System.IO;
using Dapper;
using Microsoft.Data.Sqlite;
using Odyssey.WPF.Common.Constants;

namespace Odyssey.WPF.Common.Services.Database;

public partial class DataDatabaseService
{
    private readonly string _dbPath;
    private string ConnectionString => $"Data Source={_dbPath}";

    public DataDatabaseService()
    {
        // Process-wide Dapper setting: columns like created_at map to CreatedAt properties in
        // every query, not only this service's.
        DefaultTypeMap.MatchNamesWithUnderscores = true;
        // Makes sure the folder exists so SQLite can create the file there; nothing happens if it
        // already exists.
        Directory.CreateDirectory(AppConfig.AppDataFolder);
        _dbPath = Path.Combine(AppConfig.AppDataFolder, AppConfig.DataDbFileName);
    }
}
