// Stand-in for the app's backend (not the real service): accounts, codes, sessions, devices and push log in one JSON file.
using System.Buffers.Text;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace Server;

public static class UserState
{
    public const int New = 0, Confirmed = 1, Active = 2;
}

public class UserRec
{
    public string Id { get; set; } = "";
    public string Email { get; set; } = "";
    public string PasswordHash { get; set; } = "";
    public string Salt { get; set; } = "";
    public int State { get; set; }
    public string Role { get; set; } = "user";
    public string? Lng { get; set; }
    public string? DeviceToken { get; set; }
    public string Firstname { get; set; } = "";
    public string Lastname { get; set; } = "";
    public DateTime CreatedAt { get; set; }
}

/// <summary>A mailed code; Kind is "register" or "reset".</summary>
public class CodeRec
{
    public string Code { get; set; } = "";
    public string Kind { get; set; } = "";
    public string UserId { get; set; } = "";
    public DateTime ExpiresAt { get; set; }
}

/// <summary>Only SHA-256 hashes of the tokens are kept.</summary>
public class SessionRec
{
    public string UserId { get; set; } = "";
    public string AccessHash { get; set; } = "";
    public DateTime AccessExpiresAt { get; set; }
    public string RefreshHash { get; set; } = "";
    public DateTime RefreshExpiresAt { get; set; }
}

public class DeviceRec
{
    public string Id { get; set; } = "";
    public string CreatedDate { get; set; } = "";
    public string UpdateDate { get; set; } = "";
    public string? DeviceToken { get; set; }
    public string? PushToken { get; set; }
    public bool IsPurchased { get; set; }
    public string? PurchaseToken { get; set; }
    public string? PaidUntil { get; set; }
    public bool IsFree { get; set; }
}

public class PushRec
{
    public string MatchId { get; set; } = "";
    public string Type { get; set; } = "";
    public string Side { get; set; } = "";
    public string Topic { get; set; } = "";
    public string? Domain { get; set; }
    public string Title { get; set; } = "";
    public string UserId { get; set; } = "";
    public DateTime SentAt { get; set; }
}

public class StateData
{
    public List<UserRec> Users { get; set; } = new();
    public List<CodeRec> Codes { get; set; } = new();
    public List<SessionRec> Sessions { get; set; } = new();
    public List<DeviceRec> Devices { get; set; } = new();
    public List<PushRec> PushLog { get; set; } = new();
}

/// <summary>Issued token pair, in clear text, handed out once.</summary>
public record Issued(string AccessToken, DateTime AccessExpiresAt, string RefreshToken, DateTime RefreshExpiresAt);

public sealed class Store
{
    const string CodeAlphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
    static readonly JsonSerializerOptions FileJson = new() { WriteIndented = true };
    readonly object gate = new();
    readonly string file;
    readonly StateData data;

    public Store(string dir)
    {
        Directory.CreateDirectory(dir);
        file = Path.Combine(dir, "state.json");
        data = File.Exists(file)
            ? JsonSerializer.Deserialize<StateData>(File.ReadAllText(file), FileJson) ?? new StateData()
            : new StateData();
    }

    public string FilePath => file;

    /// <summary>Reads under the lock.</summary>
    public T Read<T>(Func<StateData, T> f)
    {
        lock (gate) return f(data);
    }

    /// <summary>Changes under the lock and writes the file when the change says so.</summary>
    public T Change<T>(Func<StateData, (T result, bool changed)> f)
    {
        lock (gate)
        {
            var (result, changed) = f(data);
            if (changed) Save();
            return result;
        }
    }

    void Save()
    {
        var tmp = file + ".tmp";
        File.WriteAllText(tmp, JsonSerializer.Serialize(data, FileJson));
        File.Move(tmp, file, true);
    }

    // ---- helpers used inside Change/Read ----

    public static string NewSalt() => Convert.ToBase64String(RandomNumberGenerator.GetBytes(16));

    public static string HashPassword(string password, string salt) =>
        Convert.ToBase64String(Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password),
            Convert.FromBase64String(salt), 100_000, HashAlgorithmName.SHA256, 32));

    public static bool CheckPassword(UserRec u, string password) =>
        CryptographicOperations.FixedTimeEquals(
            Convert.FromBase64String(HashPassword(password, u.Salt)), Convert.FromBase64String(u.PasswordHash));

    public static string TokenHash(string token) =>
        Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(token)));

    static string NewToken() => Base64Url.EncodeToString(RandomNumberGenerator.GetBytes(32));

    /// <summary>Replaces any earlier code of that kind for the user; the new code is unique.</summary>
    public static string NewCode(StateData d, string userId, string kind, DateTime now)
    {
        d.Codes.RemoveAll(c => (c.UserId == userId && c.Kind == kind) || c.ExpiresAt <= now);
        string code;
        do code = new string(RandomNumberGenerator.GetItems<char>(CodeAlphabet, 6));
        while (d.Codes.Any(c => c.Code == code));
        d.Codes.Add(new CodeRec { Code = code, Kind = kind, UserId = userId, ExpiresAt = now.AddDays(1) });
        return code;
    }

    /// <summary>Finds a live code of that kind, case-insensitively.</summary>
    public static CodeRec? FindCode(StateData d, string? code, string kind, DateTime now)
    {
        var c = code?.Trim().ToUpperInvariant();
        return string.IsNullOrEmpty(c) ? null
            : d.Codes.FirstOrDefault(x => x.Code == c && x.Kind == kind && x.ExpiresAt > now);
    }

    public static Issued NewSession(StateData d, string userId, DateTime now, int accessSeconds, int refreshDays)
    {
        d.Sessions.RemoveAll(s => s.RefreshExpiresAt <= now);
        var issued = new Issued(NewToken(), now.AddSeconds(accessSeconds), NewToken(), now.AddDays(refreshDays));
        d.Sessions.Add(new SessionRec
        {
            UserId = userId,
            AccessHash = TokenHash(issued.AccessToken),
            AccessExpiresAt = issued.AccessExpiresAt,
            RefreshHash = TokenHash(issued.RefreshToken),
            RefreshExpiresAt = issued.RefreshExpiresAt,
        });
        return issued;
    }
}
