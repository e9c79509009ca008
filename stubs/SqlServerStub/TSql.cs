// Part of the stand-in for the head office's SQL Server: rewrites the T-SQL forms that
// src/DownLoadDAL.cs sends into SQLite, and SQLite's errors into SQL Server's numbers.
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStub;

static class TSql
{
    const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.CultureInvariant;

    /// <summary>
    /// top N, isnull, convert(char(10),GETDATE(),120), dbo. and [dbo].[...] names,
    /// OBJECT_ID(N'[dbo].[name]') against the sysobjects view, and N'...' literals.
    /// ("integer identity" is a type name SQLite takes as it is.)
    /// </summary>
    public static string ToSqlite(string sql)
    {
        string limit = null;
        sql = new Regex(@"\bselect\s+top\s+(\d+)\s", Options).Replace(sql, m => { limit = m.Groups[1].Value; return "SELECT "; }, 1);
        sql = Regex.Replace(sql, @"OBJECT_ID\s*\(\s*N?'\[dbo\]\.\[(.*?)\]'\s*\)", m => "'" + m.Groups[1].Value.Replace("]]", "]") + "'", Options);
        sql = Regex.Replace(sql, @"\[dbo\]\.|\bdbo\.", "", Options);
        sql = Regex.Replace(sql, @"\bisnull\s*\(", "ifnull(", Options);
        sql = Regex.Replace(sql, @"\bconvert\s*\(\s*char\s*\(\s*10\s*\)\s*,\s*getdate\s*\(\s*\)\s*,\s*120\s*\)", "date('now','localtime')", Options);
        sql = Regex.Replace(sql, @"(?<![\w'])N'", "'");
        return limit == null ? sql : sql.TrimEnd().TrimEnd(';') + " LIMIT " + limit;
    }

    /// <summary>The SQL Server error number and message for a failed statement.</summary>
    public static (int Number, string Message) Error(Exception ex)
    {
        var m = Regex.Match(ex.Message, @"no such (table|column): (?:\w+\.)?([\w.]+)");
        if (ex is SqliteException && m.Success)
            return m.Groups[1].Value == "table" ? (208, $"Invalid object name '{m.Groups[2].Value}'.") : (207, $"Invalid column name '{m.Groups[2].Value}'.");
        return (50000, ex.Message);
    }
}
