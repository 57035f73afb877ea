/*
 * Holds the settings needed to open a TDengine connection, built either from a semicolon-separated
 * key=value connection string or by the Native and WebSocket factories, which pick the client
 * builder directly. TryParse starts from a blank instance with the default client builder and
 * overwrites one property per recognised pair through the private setters, so the last occurrence
 * of a key wins. Every path goes through the single private constructor, and once built the
 * properties cannot be changed from outside.
 */
using System.Diagnostics.CodeAnalysis;
using Evmedex.Data.TDengine.Taos.Driver;

namespace Evmedex.Data.TDengine.Taos;

internal sealed class DatabaseServer : IServerOptions
{
    #region Keys
    /// <summary>
    /// Key names are matched without regard to case through KeysDict, so "Host" and "HOST" both
    /// reach this entry.
    /// </summary>
    private const string HostKey = "host";
    private const string PortKey = "port";
    private const string DatabaseKey = "db";
    private const string UserKey = "user";
    private const string PasswordKey = "password";
    private const string ProtocolKey = "protocol";
    private const string TimezoneKey = "timezone";
    private const string ConnTimeoutKey = "connTimeout";
    private const string ReadTimeoutKey = "readTimeout";
    private const string WriteTimeoutKey = "writeTimeout";
    private const string TokenKey = "token";
    private const string UseSSLKey = "useSSL";
    private const string EnableCompressionKey = "enableCompression";

    /// <summary>
    /// Tags each known key for the switch in TryParse; Total equals the number of keys (13) and has
    /// no string mapped to it.
    /// </summary>
    private enum KeysEnum
    {
        Host,
        Port,
        Database,
        User,
        Password,
        Protocol,
        Timezone,
        ConnTimeout,
        ReadTimeout,
        WriteTimeout,
        Token,
        UseSSL,
        EnableCompression,
        Total
    };
    /// <summary>
    /// Entries follow the order of KeysEnum, so KeysList[(int)KeysEnum.Port] is "port".
    /// </summary>
    private static readonly IReadOnlyList<string> KeysList = [ HostKey, PortKey, DatabaseKey, UserKey, PasswordKey,
        ProtocolKey, TimezoneKey, ConnTimeoutKey, ReadTimeoutKey, WriteTimeoutKey, TokenKey, UseSSLKey, EnableCompressionKey ];
    /// <summary>
    /// Ordinal, case-insensitive lookup from key text to tag; a key absent here is skipped by
    /// TryParse rather than rejected.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, KeysEnum> KeysDict = new Dictionary<string, KeysEnum>(StringComparer.OrdinalIgnoreCase)
    {
        [HostKey] = KeysEnum.Host,
        [PortKey] = KeysEnum.Port,
        [DatabaseKey] = KeysEnum.Database,
        [UserKey] = KeysEnum.User,
        [PasswordKey] = KeysEnum.Password,
        [ProtocolKey] = KeysEnum.Protocol,
        [TimezoneKey] = KeysEnum.Timezone,
        [ConnTimeoutKey] = KeysEnum.ConnTimeout,
        [ReadTimeoutKey] = KeysEnum.ReadTimeout,
        [WriteTimeoutKey] = KeysEnum.WriteTimeout,
        [TokenKey] = KeysEnum.Token,
        [UseSSLKey] = KeysEnum.UseSSL,
        [EnableCompressionKey] = KeysEnum.EnableCompression
    };
    #endregion

    /// <summary>
    /// All instances are created here; the optional flags default to false and the timezone, token
    /// and timeouts to null.
    /// </summary>
    private DatabaseServer(IClientBuilder protocol, string host, int port, string database, string user, string password, 
        TimeZoneInfo? timezone = null, bool? enableCompression = false, bool? useSSL = false, string? token = null,
        TimeSpan? connTimeout = null, TimeSpan? readTimeout = null, TimeSpan? writeTimeout = null) {
        Protocol = protocol;
        Host = host;
        Port = port;
        User = user;
        Password = password;
        Database = database;
        Timezone = timezone;
        EnableCompression = enableCompression;
        UseSSL = useSSL;
        Token = token;
        ConnTimeout = connTimeout;
        ReadTimeout = readTimeout;
        WriteTimeout = writeTimeout;
    }

    public IClientBuilder Protocol { get; private set; }    
    public string Host { get; private set; }    
    public int Port { get; private set; }    
    public string User { get; private set; }    
    public string Password { get; private set; }    
    public string? Database { get; private set; }    
    public TimeZoneInfo? Timezone { get; private set; }    
    public bool? EnableCompression { get; private set; }    
    public bool? UseSSL { get; private set; }    
    public string? Token { get; private set; }    
    public TimeSpan? ConnTimeout { get; private set; }    
    public TimeSpan? ReadTimeout { get; private set; }    
    public TimeSpan? WriteTimeout { get; private set; }

    /// <summary>
    /// Returns false only for a null, empty or whitespace string; any other input either returns
    /// true or throws. For "host=h1;port=6030;db=x" the result has Host "h1", Port 6030 and
    /// Database "x", with User and Password left empty.
    /// </summary>
    public static bool TryParse(string connectionString, [NotNullWhen(true)] out DatabaseServer? server) {
        if (string.IsNullOrWhiteSpace(connectionString)) {
            server = null;
            return false;
        }

        // Any setting that no pair assigns keeps these empty values and Port 0.
        var driver = new DatabaseServer(ClientBuilders.Default, string.Empty, 0, string.Empty, string.Empty, string.Empty);
        // RemoveEmptyEntries lets a trailing or doubled semicolon pass, as in "host=h;;port=1;".
        var query = connectionString.Split(';', StringSplitOptions.RemoveEmptyEntries);
        foreach (var item in query) {
            // Splitting into at most two parts keeps any later '=' in the value, so "password=a=b"
            // stores "a=b"; a pair with no '=' throws ArgumentException.
            var tmp = item.Split('=', 2);
            if (tmp.Length != 2)
                throw new ArgumentException($"invalid connection param ${item}");
            // Only the key is trimmed; the value keeps any surrounding spaces and is stored or
            // parsed as given.
            var key = tmp[0].Trim();
            var data = tmp[1];

            if (!KeysDict.TryGetValue(key, out var ket))
                continue;
                
            switch (ket) {
                case KeysEnum.Host: driver.Host = data; break;
                // Number, time zone, timespan and boolean values throw from their parsers on bad
                // text ("port=abc" raises FormatException) instead of making TryParse return
                // false.
                case KeysEnum.Port: driver.Port = Convert.ToInt32(data); break;
                case KeysEnum.Database: driver.Database = data; break;
                case KeysEnum.User: driver.User = data; break;
                case KeysEnum.Password: driver.Password = data; break;
                case KeysEnum.Protocol: driver.Protocol = ClientBuilders.GetBuilder(data); break;
                case KeysEnum.Timezone: driver.Timezone = TimeZoneInfo.FindSystemTimeZoneById(data); break; 
                case KeysEnum.ConnTimeout: driver.ConnTimeout = TimeSpan.Parse(data); break; 
                case KeysEnum.ReadTimeout: driver.ReadTimeout = TimeSpan.Parse(data); break;
                case KeysEnum.WriteTimeout: driver.WriteTimeout = TimeSpan.Parse(data); break;
                case KeysEnum.Token: driver.Token = data; break;
                // Convert.ToBoolean accepts "true" or "false" in any case; "1" or "yes" throw
                // FormatException.
                case KeysEnum.UseSSL: driver.UseSSL = Convert.ToBoolean(data); break;
                case KeysEnum.EnableCompression: driver.EnableCompression = Convert.ToBoolean(data); break;
                default: throw new ArgumentOutOfRangeException("index", ket, "get value error");
            }
        }

        server = driver;
        return true;
    }

    /// <summary>
    /// Compression and SSL stay false, and the token and timeouts stay null, because they are not
    /// passed on.
    /// </summary>
    public static DatabaseServer Native(string host, int port, string database, string user, string password,
        TimeZoneInfo? timezone = null)
        => new(ClientBuilders.Native, host, port, database, user, password, timezone);

    public static DatabaseServer WebSocket(string host, int port, string database, string user, string password,
        TimeZoneInfo? timezone = null, bool? enableCompression = false, bool? useSSL = false, string? token = null,
        TimeSpan? connTimeout = null, TimeSpan? readTimeout = null, TimeSpan? writeTimeout = null)
        => new(ClientBuilders.WebSocket, host, port, database, user, password, timezone, enableCompression, useSSL, token, connTimeout, readTimeout, writeTimeout);
}
