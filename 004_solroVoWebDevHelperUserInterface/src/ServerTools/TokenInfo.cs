/*
 * Holds one node of a decoded token tree: a label, a kind, its own byte size and any child nodes,
 * whose sizes TotalSize adds up.
 */
namespace solroVo.WebDevHelper.UserInterface.ServerTools {
	using System;
	using System.Collections;
	using System.Windows.Forms;
	using System.Drawing;
	using System.Security.Permissions;


	internal sealed class TokenInfo {
		TokenType _tokenType;
		string _tokenText;
		int _size;
		int _totalSize;
		ArrayList _children;


		public TokenInfo( TokenType tokenType, string tokenText) : this( tokenType, tokenText, 1) {
		}

		public TokenInfo(TokenType tokenType, string tokenText, int tokenSize) {
			_tokenType = tokenType;
			_tokenText = tokenText;
			_size = tokenSize;
		}



		/// <summary>
		/// Null until AddToken is first called.
		/// </summary>
		public ICollection Children {
			get {
				return _children;
			}
		}



		public int Size {
			get { return _size; }
		}



		public string Text {
			get { return _tokenText; }
		}



		/// <summary>
		/// Summed once and cached, with zero meaning not yet computed; for example, a node of size
		/// 1 with one child of size 2 totals 3.
		/// </summary>
		public int TotalSize {
			get {
				if (_totalSize == 0) {
					if (_children != null) {
						foreach (TokenInfo token in _children) {
							_totalSize += token.TotalSize;
						}
					}
					_totalSize += _size;
				}
				return _totalSize;
			}
		}



		public TokenType Type {
			get { return _tokenType; }
		}



		public void AddToken(TokenInfo token) {
			if (_children == null) {
				_children = new ArrayList( );
			}
			_children.Add( token);
		}
	}
}
