/*
 * Decodes a base64 public key and pulls out its modulus and exponent bytes. It reparses the nested
 * ASN.1 structures through the Mono.Security.ASN1 type, which it reaches by reflection.
 */
using System;
using System.Reflection;

class RSA
{
	public RSA( ) 
	{
		
	}
	
	public static void SimpleParseASN1 (string publicKey, ref byte [] modulus, ref byte [] exponent)
	{
		// quick and dirty ASN.1 parsing: extract bitstring (position 1) from PublicKey info (position 0)
		byte[] b			= Convert.FromBase64String (publicKey);

		// Type, constructor and indexer are looked up once and reused for both parsing passes.
		Type asn1Type		= Type.GetType("Mono.Security.ASN1");
		ConstructorInfo ci	= asn1Type.GetConstructor(new Type[]{typeof(byte[])});
		PropertyInfo pValue	= asn1Type.GetProperty("Value");
		PropertyInfo pItem	= asn1Type.GetProperty("Item");;			// das VOODOO!!! no longer from ASN1Convert

		// PublicKeyInfo
		object pki		= ci.Invoke(new object[]{b});
		
		// PublicKey
		object pk		= pItem.GetValue (pki, new object[]{1});
		byte [] bpk		= (byte[])pValue.GetValue (pk, null);
		
		// The bit string's first byte is its unused-bits count, so it is skipped before the rest
		// is parsed again as a sequence.
		byte [] x		= new byte [bpk.Length - 1];
		Array.Copy (bpk, 1, x, 0, bpk.Length - 1);
		
		// Modulus
		object pk2		= ci.Invoke(new object[]{x});
		// Within the inner sequence, item 0 holds the modulus and item 1 the exponent.
		object modulus_o	= pItem.GetValue(pk2, new object[]{0});
		object exponent_o	= pItem.GetValue (pk2, new object[]{1});

		modulus		= (byte[])pValue.GetValue(modulus_o, null);
		exponent	= (byte[])pValue.GetValue(exponent_o, null);

	}
	
}
