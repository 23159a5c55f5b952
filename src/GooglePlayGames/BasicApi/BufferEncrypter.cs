/*
 * Callback that encrypts or decrypts a byte buffer, depending on the flag.
 */
using GooglePlayGames.OurUtils;
using GooglePlayGames.BasicApi.Multiplayer;

namespace GooglePlayGames.BasicApi
{
	public delegate byte[] BufferEncrypter( bool encrypt, byte[] data );
}
