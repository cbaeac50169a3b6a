/*
 * Exercises protobuf serialization and a network round trip when the scene starts, and writes or
 * reads a small text file on key presses. Start sets the Network host and port and builds a label.
 * It then round-trips a TestSuperChildProto through memory with SerializeProto and
 * DeserializeProto, sends a ClientRequestProto and shows the first returned player on the label.
 * Update writes ProtoList.txt on B and logs it back line by line on A.
 */
using UnityEngine;

using System.IO;
using System.Collections.Generic;
using ProtoBuf;
using AlbeRex;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.Extensions;

namespace CardDefense
{
	public class TestProtobuff : MonoBehaviour
	{	
		private ProtoBufSerializer _WelbetiaSerializer;
		
		private UILabel msgLabel;
		
		private string filename = "logins";

		public string Host = "welbetia-pc";
		public int Port = 8180;
		
		/// <summary>
		/// Created on first use, then shared by SerializeProto and DeserializeProto.
		/// </summary>
		protected ProtoBufSerializer WelbetiaSerializer 
		{
			get
			{
				if( _WelbetiaSerializer == null )
				{
					_WelbetiaSerializer = new ProtoBufSerializer();
				}
			
				return _WelbetiaSerializer;
			}
		}
		
		private byte[] SerializeProto( object data )
		{
			byte[] result = null;
			using ( MemoryStream memoryStream = new MemoryStream() )
			{
				WelbetiaSerializer.Serialize(memoryStream, data);
						
				// Serialize leaves the position at the end, where Read would copy nothing, so the
				// stream is rewound first.
				memoryStream.Position = 0;
				int len = (int)memoryStream.Length;
				
				result = new byte[ len ];				
				memoryStream.Read( result, 0, len );
			}
			return result;
		}
		
		private T DeserializeProto<T>( byte[] buffer )
		{
			using ( MemoryStream memoryStream = new MemoryStream( buffer ) )
			{
				// The target type comes from T, and null is passed as the existing instance to
				// fill, so a new object is built.
				return (T) WelbetiaSerializer.Deserialize(memoryStream, null, typeof(T));
			}
		}
		
		void Start()
		{			
			// Set before Send so the request goes to the configured Host and Port.
			Network.host = Host;
			Network.port = Port;
			
			msgLabel = this.transform.AddNewChild<UILabel>("msg");
			if( msgLabel != null )
			{
				msgLabel.SetIfMissingFont( Resources.Load<Font>( "Font/msjhbd" ) );
				msgLabel.width = 500;
				msgLabel.height = 400;
				msgLabel.fontSize = 32;
				// Any exception thrown while building, serializing or sending is logged, and its
				// message is shown on the label.
				try {
					TestSuperChildProto tsc = new TestSuperChildProto();
					tsc.Id = (1996);
					tsc.Account = ( "demoaccount01" );
					tsc.NickName = "demouser";
					tsc.Salt = "SALT_PLACEHOLDER";
					tsc.TestA = "aaaaa";
					tsc.TestB = 11111;
					
					byte[] buffer = this.SerializeProto( tsc );
					// Logging Account, NickName and TestA from the deserialized copy shows whether
					// those fields survived the round trip.
					tsc = this.DeserializeProto<TestSuperChildProto>( buffer );
					string msg = string.Format( "memorystream : {0} -> {1}: {2}: {3}", 
					                           tsc, tsc.Account, tsc.NickName, tsc.TestA );
					
					Debug.Log( msg );
					
					PlayerProto player = new PlayerProto();
					player.Id = (11);
					player.DataKey= "wtf";
					player.Account = ( "sampleaccount02" );
					player.NickName = "sampleuser";
					player.Salt = "SALT_PLACEHOLDER";
					ClientRequestProto request = new ClientRequestProto();
					request.GetMissingDataList().Add( player );
					request.Command = "GG";
					request.GetMissingParameters().Add("a", "aa");
					
					
					Network.Send( "test", request, ( r ) => {
						List<DataProto> datas = r.GetMissingDataList();
						Debug.Log( "response count :" + datas.Count );
						if( datas.Count > 0 )
						{
							// The response list holds DataProto items; the first is cast to
							// PlayerProto, so any other type there throws InvalidCastException.
							player = (PlayerProto) datas[0];
							msgLabel.text = string.Format( "http : {0} -> {1}: {2}", 
							                               player, player.Account, player.NickName );
							
							Debug.Log( msgLabel.text );
						}
						
					});
				} catch ( System.Exception e ) {
					string msg = string.Format( "{0} - error {1}", this, e.Message );
					Debug.LogException( e );
					msgLabel.text = msg;
				}
			}
		}
		
		private string GetProtoListFileName()
		{
			string path = Application.dataPath;
			
			// Drops the last path segment, so the file sits beside the data folder: "/proj/Assets"
			// gives "/proj/ProtoList.txt".
			path = path.Substring( 0, path.LastIndexOf( '/' ) );
			
			return path +"/ProtoList.txt";
		}
		
		void Update(){
			// Because of the else-if, A wins when both keys go down in the same frame.
			if( Input.GetKeyDown( KeyCode.A ) )
			{
				readFile();
			} 
			else if ( Input.GetKeyDown( KeyCode.B ) ) 
			{
				writeFile();
			}
		}
		
		private void writeFile()
		{
			string fullName = GetProtoListFileName();
			// FileMode.Create replaces any existing file, so each B press writes the same four
			// lines afresh.
			using ( FileStream stream = File.Open( fullName, FileMode.Create) )
			{
				StreamWriter sw = new StreamWriter( stream );
				string[] s = { "a,1,aa", "b,1,bb", "c,1,cc", "d,1,dd" };
				foreach ( string line in s )
				{
					sw.WriteLine( line );
				}
				
				// Closing the writer flushes its buffer; without it the lines may never reach the
				// file.
				sw.Close();
				stream.Close();
			}
			
		}
		
		private void readFile()
		{
			
			string fullName = GetProtoListFileName();
			
			Debug.Log( "file :" + fullName );
			
			// FileMode.Open throws FileNotFoundException if B has not yet written the file.
			using (FileStream stream = File.Open( fullName, FileMode.Open, FileAccess.Read ) )
			{
				Debug.LogWarning( "len: " + stream.Length );
				
				StreamReader reader = new StreamReader( stream );
				string line = null;
				int count = 0;
				while ( ( line = reader.ReadLine() ) != null )
				{					
					if( !string.IsNullOrEmpty( line ) )
					{
						string[] tmp = line.Split( ',' );
						Debug.Log( string.Format( "{0} => {1}", count, tmp.StringJoin( ) ) );
					}
					// Empty lines are counted too, so the logged index matches the zero-based line
					// number in the file.
					count++;
				}
				
				reader.Close();
				stream.Close();
				
				
			}
		}
		
	}
}
