namespace solroVo.WebDevHelper.UserInterface.ServerTools {
	using System;
	using System.IO;
	using System.Text;
	using System.Collections;
	using System.Windows.Forms;
	using System.Drawing;
	using System.Security.Permissions;


	/// <summary>
	/// Walks a base64 view state and builds a tree of labelled tokens instead of objects. The type
	/// table and string table are rebuilt in step with the order of the stream, so each token must
	/// be read in order.
	/// </summary>
	internal sealed class ObjectStateTokenDeserializer {
		// The known types table contains array of appropriate types for the most commonly used data types. This allows
		// for better compression, as instead of writing the full type name, only the index of the item in the known types
		// table needs to be written into the serialization stream.

		static readonly Type[] KnownTypes = new Type[] {typeof(object), typeof(Int32), typeof(String), typeof(Boolean)};

		const byte Token_Int16					= 0x01;
		const byte Token_Int32					= 0x02;
		const byte Token_Byte					= 0x03;
		const byte Token_Char					= 0x04;
		const byte Token_String					= 0x05;
		const byte Token_DateTime				= 0x06;
		const byte Token_Double					= 0x07;
		const byte Token_Single					= 0x08;
		const byte Token_Color					= 0x09;
		const byte Token_KnownColor				= 0x0A;
		const byte Token_IntEnum				= 0x0B;
		const byte Token_EmptyColor				= 0x0C;

		const byte Token_Pair					= 0x0F;
		const byte Token_Triplet				= 0x10;

		const byte Token_Array					= 0x14;
		const byte Token_StringArray			= 0x15;
		const byte Token_ArrayList				= 0x16;
		const byte Token_Hashtable				= 0x17;
		const byte Token_HybridDictionary		= 0x18;
		const byte Token_Type					= 0x19;
		const byte Token_Nullable				= 0x1A;

		const byte Token_Unit					= 0x1B;
		const byte Token_EmptyUnit				= 0x1C;

		const byte Token_IndexedStringAdd		= 0x1E;
		const byte Token_IndexedString			= 0x1F;

		const byte Token_StringFormatted		= 0x28;
		const byte Token_TypeRefAdd				= 0x29;
		const byte Token_TypeRefAddLocal		= 0x2A;
		const byte Token_TypeRef				= 0x2B;
		const byte Token_BinarySerialized		= 0x32;

		const byte Token_SparseArray			= 0x3C;

		const byte Token_Null					= 0x64;
		const byte Token_EmptyString			= 0x65;
		const byte Token_ZeroInt32				= 0x66;
		const byte Token_True					= 0x67;
		const byte Token_False					= 0x68;
		const byte Marker_Format				= 0xFF;
		const byte Marker_Version_1				= 0x01;
		const int StringTableSize = 0xFF;
		IList _typeList;
		int _stringTableCount;
		string[] _stringList;
		bool _binarySerializedData;



		public ObjectStateTokenDeserializer() {
		}



		/// <summary>
		/// Whether the view state read last holds binary serialized data, which only a
		/// deserializer that creates objects of the types the data names can turn into objects.
		/// </summary>
		public bool HasBinarySerializedData {
			get { return _binarySerializedData; }
		}



		// History:	During first load of an object state, the introduced strings are added
		//			to a string table. As the strings are read, the string table index is
		//			added into the stream. When that object state is retrieved, each string
		//			reference for a string index is looked-up in the string table.
		//
		// Design:	The string table is dynamic and empty when the each object state is serialized.
		//			During the subsequent load of a data structure, string references have to contain
		//			appropriate indices of strings in the table.
		void AddDeserializationStringReference(string s) {
			// When the table is full, writing wraps back to slot 0, so later strings overwrite the
			// oldest. References then see the newest string for that index.
			if (_stringTableCount == StringTableSize) {
				_stringTableCount = 0;
			}
			_stringList[_stringTableCount] = s;
			_stringTableCount++;
		}



		// History:	During first load of an object state, the introduced type names are added
		//			to a type list. As the type are read, the type list index is
		//			added into the stream. When that object state is retrieved, each type reference for a type index is looked-up
		//			in the type list.
		void AddDeserializationTypeReference(string typeName) {
			_typeList.Add( typeName);
		}



		/// <summary>
		/// The result lists, in order: the format marker, the version, the root value, and the
		/// trailing hash. byteLength is the decoded length, not the length of the base64 text.
		/// </summary>
		public ArrayList Deserialize(string inputString, out int byteLength) {
			if (String.IsNullOrEmpty(inputString)) {
				throw new ArgumentNullException("inputString");
			}

			// Throws a FormatException if the text is not valid base64.
			byte[] buffer = Convert.FromBase64String( inputString);
			int bufferLength = buffer.Length;
			byteLength = bufferLength;

			MemoryStream memoryStream = new MemoryStream(bufferLength);
			memoryStream.Write(buffer,0, bufferLength);
			memoryStream.Position = 0;

			SerializerBinaryReader reader = new SerializerBinaryReader(memoryStream);

			// Start incoming string reference in-sync with serializer.
			_typeList = new ArrayList();
			// need to load the known types into the deserialization type lookup table to get indices in sync with the serializer
			for (int i = 0; i < KnownTypes.Length; i++) {
				// Indices 0 to 3 refer to the known types before any type is added, so a type
				// added first in the stream gets index 4.
				AddDeserializationTypeReference(KnownTypes[i].FullName);
			}

			_stringList = new string[StringTableSize];
			_stringTableCount = 0;
			_binarySerializedData = false;

			ArrayList result = new ArrayList();
			byte tokenIdentifier = reader.ReadByte();
			if (tokenIdentifier == Marker_Format) {
				result.Add(new TokenInfo(TokenType.FormatToken, "Format Identifier: 0x" + tokenIdentifier.ToString("X2")));
				tokenIdentifier = reader.ReadByte();
				if (tokenIdentifier == Marker_Version_1) {
					result.Add(new TokenInfo(TokenType.FormatToken, "Version: " + tokenIdentifier));
					TokenInfo token = DeserializeValue(reader);
					result.Add(token);

					// All bytes left after the root value are counted as the hash.
					int hashLength = (int) (memoryStream.Length - memoryStream.Position);
					TokenInfo tokenHash = new TokenInfo(TokenType.FormatToken, "ViewState Hash", hashLength);
					result.Add(tokenHash);
					return result;
				}
			}
			// Reached when either the format marker or the version does not match.
			throw new ArgumentException();
		}



		TokenInfo DeserializeIndexedString(SerializerBinaryReader reader, byte token) {
			TokenInfo tokenIS = new TokenInfo( TokenType.ControlToken, token == Token_IndexedString ? "IndexedString (Reference)" : "IndexedString (Add)");

			if (token == Token_IndexedString) {		// string reference
				// A one byte index into the string table. Only slots filled earlier in this stream
				// hold a string; the others are null.
				int indexReferencedItem = reader.ReadByte();
				string s = _stringList[indexReferencedItem];
				tokenIS.AddToken( new TokenInfo( TokenType.ControlToken, "Index: " + indexReferencedItem + " -> \"" + s + "\"", 1));
			} else {	// string introduction
				string s = reader.ReadString();
				AddDeserializationStringReference(s);
				tokenIS.AddToken( new TokenInfo( TokenType.ContentToken, "String: \"" + s + "\"", GetSize(s)));
			}

			return tokenIS;
		}



		TokenInfo DeserializeType(SerializerBinaryReader reader) {
			// History:	During first load of an object state, the introduced type names are added
			//			to a type list. As the type are read, the type list index is
			//			added into the stream. When that object state is retrieved, each type reference for a type index is looked-up
			//			in the type list.
			byte token = reader.ReadByte();
			if (token == Token_TypeRef) {
				// Type name is referenced from the type list.
				TokenInfo tokenTypeRef = new TokenInfo( TokenType.ControlToken, "Type Reference");

				int indexReferencedType = reader.ReadEncodedInt32();
				// An index past the types added so far throws ArgumentOutOfRangeException.
				string typeName = (string) _typeList[indexReferencedType];
				// The size counts only the 7 bit encoded index. The type token byte is counted by
				// the parent node's default size of 1.
				tokenTypeRef.AddToken( new TokenInfo( TokenType.ControlToken, "Index: " + indexReferencedType + " -> " + typeName, GetSize(indexReferencedType)));
				return tokenTypeRef;
			} else {
				// Type token is either Token_TypeRefAdd or Token_TypeRefAddLocal

				TokenInfo tokenTypeAdd = new TokenInfo( TokenType.ControlToken, token == Token_TypeRefAddLocal ? "System.Web Type Add" : "Type Add");

				string typeName = reader.ReadString();
				tokenTypeAdd.AddToken( new TokenInfo( TokenType.ContentToken, "Name: " + typeName, GetSize(typeName)));
				// Add the type name string to the type list for later Type.Ref references.
				AddDeserializationTypeReference(typeName);
				return tokenTypeAdd;
			}
		}



		/// <summary>
		/// Reads one value, recursing for containers. Each node's default size of 1 stands for its
		/// token byte. Any unknown token throws, so nothing after it is read.
		/// </summary>
		TokenInfo DeserializeValue(SerializerBinaryReader reader) {
			byte token = reader.ReadByte();
			switch (token) {
			case Token_Null:
				return new TokenInfo( TokenType.ContentToken, "<null>");

			case Token_EmptyString:
				return new TokenInfo( TokenType.ContentToken, "Empty String");

			case Token_String: {
					TokenInfo tokenString = new TokenInfo( TokenType.ControlToken, "String");
					string s = reader.ReadString();
					tokenString.AddToken( new TokenInfo( TokenType.ContentToken, "Value: \"" + s + "\"", GetSize(s)));
					return tokenString;
				}

			case Token_ZeroInt32:
				return new TokenInfo( TokenType.ContentToken, "Zero Integer");

			case Token_Int32: {
					TokenInfo tokenInt32 = new TokenInfo(TokenType.ControlToken, "Integer");
					int i = reader.ReadEncodedInt32();
					tokenInt32.AddToken( new TokenInfo( TokenType.ContentToken, "Value: " + i, GetSize(i)));
					return tokenInt32;
				}

			case Token_Pair: {
					TokenInfo tokenPair = new TokenInfo( TokenType.ControlToken, "Pair");
					tokenPair.AddToken( DeserializeValue(reader));
					tokenPair.AddToken( DeserializeValue(reader));
					return tokenPair;
				}

			case Token_Triplet: {
					TokenInfo tokenTriplet = new TokenInfo( TokenType.ControlToken, "Triplet");
					tokenTriplet.AddToken( DeserializeValue(reader));
					tokenTriplet.AddToken( DeserializeValue(reader));
					tokenTriplet.AddToken( DeserializeValue(reader));
					return tokenTriplet;
				}

			case Token_IndexedString:		// string reference to string table
			case Token_IndexedStringAdd:	// string introduction to string table
				return DeserializeIndexedString(reader, token);

			case Token_ArrayList: {
					TokenInfo tokenList = new TokenInfo( TokenType.ControlToken, "ArrayList");
					int count = reader.ReadEncodedInt32();
					tokenList.AddToken( new TokenInfo( TokenType.MetadataToken, "Count: " + count, GetSize(count)));
					for (int i = 0; i < count; i++) {
						tokenList.AddToken( DeserializeValue(reader));
					}
					return tokenList;
				}

			case Token_True:
				return new TokenInfo( TokenType.ContentToken, "True");

			case Token_False:
				return new TokenInfo( TokenType.ContentToken, "False");

			case Token_Byte: {
					TokenInfo tokenByte = new TokenInfo( TokenType.ControlToken, "Byte");
					// The read byte is covered by the default size of 1 for this child node.
					tokenByte.AddToken( new TokenInfo( TokenType.ContentToken, "Value: 0x" + reader.ReadByte().ToString("X2")));
					return tokenByte;
				}

			case Token_Char: {
					TokenInfo tokenChar = new TokenInfo( TokenType.ControlToken, "Character");
					// A BinaryReader char read takes 1 to 3 UTF-8 bytes.
					char c = reader.ReadChar();
					tokenChar.AddToken( new TokenInfo( TokenType.ContentToken, "Value: '" + c + "'", Encoding.UTF8.GetByteCount(new char[] { c })));
					return tokenChar;
				}

			case Token_DateTime: {
					TokenInfo tokenDateTime = new TokenInfo( TokenType.ControlToken, "DateTime");
					tokenDateTime.AddToken( new TokenInfo( TokenType.ContentToken, "Ticks: " + reader.ReadInt64().ToString(), 8));
					return tokenDateTime;
				}

			case Token_Double: {
					TokenInfo tokenDouble = new TokenInfo( TokenType.ControlToken, "Double");
					tokenDouble.AddToken( new TokenInfo( TokenType.ContentToken, "Value: " + reader.ReadDouble(), 8));
					return tokenDouble;
				}

			case Token_Int16: {
					TokenInfo tokenShort = new TokenInfo( TokenType.ControlToken, "Short");
					tokenShort.AddToken( new TokenInfo( TokenType.ContentToken, "Value: " + reader.ReadInt16(), 2));
					return tokenShort;
				}

			case Token_Single: {
					TokenInfo tokenSingle = new TokenInfo( TokenType.ControlToken, "Single");
					tokenSingle.AddToken( new TokenInfo( TokenType.ContentToken, "Value: " + reader.ReadSingle(), 4));
					return tokenSingle;
				}

			case Token_Hashtable:
			case Token_HybridDictionary: {
					TokenInfo tokenHashTable = new TokenInfo( TokenType.ControlToken, token == Token_Hashtable ? "Hashtable" : "HybridDictionary");
					int itemCount = reader.ReadEncodedInt32();
					tokenHashTable.AddToken( new TokenInfo( TokenType.MetadataToken, "Count: " + itemCount, GetSize(itemCount)));
					for (int i = 0; i < itemCount; i++) {
						tokenHashTable.AddToken( DeserializeValue(reader));
						tokenHashTable.AddToken( DeserializeValue(reader));
					}
					return tokenHashTable;
				}

			case Token_Type: {
					TokenInfo tokenTypeAdd = new TokenInfo( TokenType.ContentToken, "Type");
					tokenTypeAdd.AddToken( DeserializeType(reader));
					return tokenTypeAdd;
				}

			case Token_StringArray: {
					TokenInfo tokenArray = new TokenInfo( TokenType.ControlToken, "StringArray");
					int arrayLength = reader.ReadEncodedInt32();
					tokenArray.AddToken( new TokenInfo( TokenType.MetadataToken, "Count: " + arrayLength, GetSize(arrayLength)));
					for (int i = 0; i < arrayLength; i++) {
						string s = reader.ReadString();
						tokenArray.AddToken( new TokenInfo( TokenType.ContentToken, "\"" + s + "\"", GetSize(s)));
					}
					return tokenArray;
				}

			case Token_Array: {
					TokenInfo tokenArray = new TokenInfo( TokenType.ControlToken, "Array");
					tokenArray.AddToken( DeserializeType(reader));
					int arrayLength = reader.ReadEncodedInt32();
					tokenArray.AddToken( new TokenInfo( TokenType.MetadataToken, "Count: " + arrayLength, GetSize(arrayLength)));
					for (int i = 0; i < arrayLength; i++) {
						tokenArray.AddToken( DeserializeValue(reader));
					}
					return tokenArray;
				}

			case Token_IntEnum: {
					TokenInfo tokenEnum = new TokenInfo( TokenType.ControlToken, "Enum");
					tokenEnum.AddToken( DeserializeType(reader));
					int enumValue = reader.ReadEncodedInt32();
					tokenEnum.AddToken( new TokenInfo( TokenType.ContentToken, "Value: " + enumValue, GetSize(enumValue)));
					return tokenEnum;
				}

			case Token_KnownColor: {
					TokenInfo tokenKnownColor = new TokenInfo(TokenType.ControlToken, "Known Color");
					int knownColorIndex = reader.ReadEncodedInt32();
					tokenKnownColor.AddToken(new TokenInfo(TokenType.ContentToken, "Index: " + knownColorIndex, GetSize(knownColorIndex)));
					return tokenKnownColor;
				}

			case Token_Color: {
					TokenInfo tokenColor = new TokenInfo( TokenType.ControlToken, "Color");
					tokenColor.AddToken( new TokenInfo( TokenType.ContentToken, "ARGB: " + reader.ReadInt32(), 4));
					return tokenColor;
				}

			case Token_EmptyColor:
				return new TokenInfo( TokenType.ContentToken, "Empty Color");

			case Token_EmptyUnit:
				return new TokenInfo( TokenType.ContentToken, "Empty Unit");

			case Token_Unit:
				TokenInfo tokenUnit = new TokenInfo(TokenType.ControlToken, "Unit");
				tokenUnit.AddToken( new TokenInfo( TokenType.ContentToken, "Value: " + reader.ReadDouble(), 8));
				tokenUnit.AddToken( new TokenInfo( TokenType.ContentToken, "Type: " + reader.ReadInt32(), 4));
				return tokenUnit;

			case Token_SparseArray: {
				TokenInfo tokenSparseArray = new TokenInfo(TokenType.ControlToken, "Sparse Array");
				tokenSparseArray.AddToken( DeserializeType(reader));
				int lengthArray = reader.ReadEncodedInt32();
				int lengthIndices = reader.ReadEncodedInt32();
				tokenSparseArray.AddToken( new TokenInfo(TokenType.MetadataToken, "Count: " + lengthArray, GetSize(lengthArray)));
				tokenSparseArray.AddToken( new TokenInfo(TokenType.MetadataToken, "Non-null Items: " + lengthIndices, GetSize(lengthIndices)));
				// Only the non-null items are stored, each as an index followed by a value. Count
				// is the full length of the array.
				for (int i = 0; i < lengthIndices; i++) {
					int itemIndex = reader.ReadEncodedInt32();
					tokenSparseArray.AddToken( new TokenInfo(TokenType.MetadataToken, "Item Index: " + itemIndex, GetSize(itemIndex)));
					tokenSparseArray.AddToken( DeserializeValue(reader));
				}
				return tokenSparseArray;
			}

			case Token_Nullable: {
					TokenInfo tokenNullable = new TokenInfo(TokenType.ControlToken, "Nullable");
					tokenNullable.AddToken( DeserializeType(reader));
					tokenNullable.AddToken( DeserializeValue(reader));
					return tokenNullable;
				}

			case Token_StringFormatted: {
					TokenInfo tokenStringFormattable = new TokenInfo(TokenType.ControlToken, "String Serialized");
					tokenStringFormattable.AddToken( DeserializeType(reader));
					string s = reader.ReadString();
					tokenStringFormattable.AddToken( new TokenInfo( TokenType.ContentToken, "Data: \"" + s + "\"", GetSize(s)));
					return tokenStringFormattable;
				}

			case Token_BinarySerialized: {
					TokenInfo tokenBinarySerialized = new TokenInfo(TokenType.ControlToken, "Binary Serialized");
					_binarySerializedData = true;
					int dataLength = reader.ReadEncodedInt32();
					// The size is the length prefix and the payload.
					tokenBinarySerialized.AddToken( new TokenInfo( TokenType.ContentToken, "Length: " + dataLength, GetSize(dataLength) + dataLength));
					byte[] data = new byte[dataLength];
					if (dataLength != 0) {
						// The payload is read just to move past it. Read may return fewer bytes
						// than asked for.
						reader.Read(data, 0, dataLength);
					}
					return tokenBinarySerialized;
				}

			default:
				throw new ArgumentException();
			}
		}



		/// <summary>
		/// The byte count of a 7 bit encoded integer, with one byte per 7 bits. For example, 127
		/// takes 1 byte, 128 takes 2, and 16384 takes 3. A negative value is cast to uint, so it
		/// takes 5 bytes.
		/// </summary>
		int GetSize(int i) {
			int result = 0;
			uint uvalue = (uint)i;
			while (uvalue >= 0x80) {
				result++;
				uvalue = uvalue >> 7;
			}

			result++;
			return result;
		}



		/// <summary>
		/// A string is stored as a 7 bit length prefix followed by its UTF-8 bytes. For example,
		/// "abc" is 3 + 1 = 4 bytes, and 200 ASCII characters are 200 + 2 = 202 bytes.
		/// </summary>
		int GetSize(string s) {
			int byteCount = System.Text.Encoding.UTF8.GetByteCount(s);
			return byteCount + GetSize(byteCount);
		}


		#region Nested type: SerializerBinaryReader
		sealed class SerializerBinaryReader : BinaryReader {
			public SerializerBinaryReader(Stream stream) : base(stream) {
			}

			public int ReadEncodedInt32() {
				return Read7BitEncodedInt();
			}
		}
		#endregion
	}
}
