/*
 * Checks two EF Core value converters and a bulk-update extension against an in-memory SQLite
 * database. Each test opens one connection and builds its contexts on it, so separate contexts
 * share the same data. RawRows reads columns with a plain command, which shows the stored form the
 * converters wrote, while reads through a context show the converted-back values.
 */
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace Oblalix.Web.Common.Tests;

public class EfCoreTests
{
    public class Note
    {
        public int Id { get; set; }
        public string Secret { get; set; }
        public DateOnly? Day { get; set; }
        public string ConcurrencyStamp { get; set; }
    }

    /// <summary>
    /// Takes an already open connection instead of a connection string, so a new context reaches
    /// the same in-memory database.
    /// </summary>
    private class NoteContext(SqliteConnection connection) : DbContext
    {
        public DbSet<Note> Notes => Set<Note>();

        protected override void OnConfiguring(DbContextOptionsBuilder options) => options.UseSqlite(connection);

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<Note>().Property(x => x.Secret).HasConversion(new EncryptionConverter());
            modelBuilder.Entity<Note>().Property(x => x.Day).HasConversion(new DateOnlyToStringConverter());
        }
    }

    private static NoteContext Context(SqliteConnection connection)
    {
        var context = new NoteContext(connection);
        // The first call creates the Notes table. A later call on the same connection finds the
        // table and leaves the data alone, which the read-back context depends on.
        context.Database.EnsureCreated();
        return context;
    }

    /// <summary>
    /// NULL columns arrive as DBNull.Value here, because no converter or entity mapping sits
    /// between the reader and the test.
    /// </summary>
    private static List<object[]> RawRows(SqliteConnection connection, string sql)
    {
        using var command = new SqliteCommand(sql, connection);
        using var reader = command.ExecuteReader();
        var rows = new List<object[]>();
        while (reader.Read())
        {
            var row = new object[reader.FieldCount];
            reader.GetValues(row);
            rows.Add(row);
        }
        return rows;
    }

    [Fact]
    public void Converters_store_encrypted_text_and_iso_dates_and_read_them_back()
    {
        // The app is started first because the module sets the encrypt and decrypt functions that
        // EncryptionConverter calls.
        using var app = TestApp.Start();
        // An in-memory SQLite database lives only while a connection to it stays open, so the
        // connection is opened by hand and kept for the whole test.
        using var connection = new SqliteConnection("Data Source=:memory:");
        connection.Open();
        using (var context = Context(connection))
        {
            // The second note covers the edge cases: an empty secret and no date.
            context.Notes.AddRange(new Note { Id = 1, Secret = "top secret", Day = new DateOnly(2024, 3, 5) }, new Note { Id = 2, Secret = "" });
            context.SaveChanges();
        }

        var raw = RawRows(connection, "SELECT Secret, Day FROM Notes ORDER BY Id");
        Assert.NotEqual("top secret", raw[0][0]);
        Assert.Equal("2024-03-05", raw[0][1]);
        // The empty secret is stored as an empty string rather than as cipher text, and the
        // missing date stays NULL instead of becoming text.
        Assert.Equal("", raw[1][0]);
        Assert.Equal(DBNull.Value, raw[1][1]);

        // A fresh context is used so the values come from the database, not from entities the
        // first context still tracks.
        using var reading = Context(connection);
        var notes = reading.Notes.OrderBy(x => x.Id).ToList();
        Assert.Equal("top secret", notes[0].Secret);
        Assert.Equal(new DateOnly(2024, 3, 5), notes[0].Day);
        Assert.Equal("", notes[1].Secret);
        Assert.Null(notes[1].Day);
    }

    [Fact]
    public void SetConcurrencyStamp_gives_every_updated_row_a_new_stamp()
    {
        using var connection = new SqliteConnection("Data Source=:memory:");
        connection.Open();
        using var context = Context(connection);
        context.Notes.AddRange(new Note { Id = 1, ConcurrencyStamp = "old" }, new Note { Id = 2, ConcurrencyStamp = "old" }, new Note { Id = 3, ConcurrencyStamp = "old" });
        context.SaveChanges();

        // Only notes 1 and 2 match Id < 3, so ExecuteUpdate reports 2. Those two get new 32-digit
        // lowercase hex stamps, and note 3 keeps "old".
        var updated = context.Notes.Where(x => x.Id < 3).ExecuteUpdate(s => EfCoreUpdateSetExtensions.SetConcurrencyStamp<Note>(s));

        Assert.Equal(2, updated);
        var stamps = RawRows(connection, "SELECT ConcurrencyStamp FROM Notes ORDER BY Id").Select(r => (string)r[0]).ToList();
        Assert.All(stamps.Take(2), s => Assert.Matches("^[0-9a-f]{32}$", s));
        Assert.Equal("old", stamps[2]);
    }
}
