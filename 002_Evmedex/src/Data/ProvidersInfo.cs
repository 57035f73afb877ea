/*
 * Declares contracts for connection settings. A connection info is an enumerable of part values,
 * looked up by key as a string or an object, and it can be checked against a part layout. A
 * connection string builder lists its parts and converts between connection info and a connection
 * string in both directions. A fluent builder sets common settings and arbitrary typed properties,
 * and each setter returns the builder so calls can be chained. A part layout gives a key, title,
 * part type, object key and sensitivity flag.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json.Serialization;

namespace Evmedex.Data;


public interface IConnectionInfo: IEnumerable<ConnectionInfoPartValue>
{
	string? GetValue( string key );
	object? GetObject( string key );

	bool CheckKey( IConnectionInfoPartLayout layout );
}

public enum ConnectionInfoPartRedundancy
{
	/// <summary>
	/// The values are written as bit patterns: Required is 2, Used is 1 and Unused is 0, so
	/// Required ranks highest when compared by value.
	/// </summary>
	Required	= 0b000_0010,
	Used		= 0b000_0001,
	Unused		= 0b000_0000,
}

public interface IConnectionStringBuilder
{
	ConnectionInfoPart[] Parts { get; }
	string Build( IConnectionInfo connectionInfo );
	IConnectionInfo Parse( string connectionString );
}

public interface IConnectionInfoBuilder
{
	IConnectionInfoBuilder SetHost( string host );
	IConnectionInfoBuilder SetPort( int port );
	IConnectionInfoBuilder SetDatabase( string database );
	IConnectionInfoBuilder SetServer( string server );
	IConnectionInfoBuilder SetUser( string user );
	IConnectionInfoBuilder SetPassword( string password );
	IConnectionInfoBuilder SetCipherPassword( string cipherPassword );
	IConnectionInfoBuilder SetPath( string path );
	IConnectionInfoBuilder SetReadOnly( bool readOnly );
	IConnectionInfoBuilder SetTimeout( int timeout );
	IConnectionInfoBuilder SetGroupId( string groupId );
	IConnectionInfoBuilder SetTopics( string[] topics );
	IConnectionInfoBuilder SetUrl( string url );
	IConnectionInfoBuilder SetAPIKey( string apiKey );
	IConnectionInfoBuilder SetProperty( string key, string value );
	IConnectionInfoBuilder SetProperty( string key, int value );
	IConnectionInfoBuilder SetProperty( string key, bool value );
	IConnectionInfoBuilder SetProperty( string key, string[] value );
}

public interface IConnectionInfoPartLayout
{
	string Key { get; }
	string Title { get; }
	ConnectionInfoPartType PartType { get; }
	string ObjectKey { get; }

	bool IsSensitive { get; }
}
