/*
 * Stand-in for libacsign.dll, the maker's signing library, which can't be had.
 * Built as libacsign.so beside FingerprintTWL.exe, where Mono finds it for DllImport("libacsign.dll").
 * SHA-1 and RSA-1024 with PKCS#1 v1.5 type 1 padding and no DigestInfo, on OpenSSL's libcrypto.
 * Keys and buffers are raw bytes; big numbers are big-endian, 128 bytes each.
 */
#include <string.h>
#include <openssl/bn.h>
#include <openssl/sha.h>

#define RSA_BYTES 128
#define PUBLIC_EXPONENT 65537

/* Raises the 128-byte block in to exp modulo n, into out (128 bytes). Returns 1, or 0 on failure. */
static int modexp(unsigned char *out, const unsigned char *in, const unsigned char *n, BIGNUM *exp)
{
	int ok = 0;
	BN_CTX *ctx = BN_CTX_new();
	BIGNUM *bn_in = BN_bin2bn(in, RSA_BYTES, NULL);
	BIGNUM *bn_n = BN_bin2bn(n, RSA_BYTES, NULL);
	BIGNUM *bn_out = BN_new();

	if (ctx && bn_in && bn_n && bn_out && exp && BN_cmp(bn_in, bn_n) < 0
		&& BN_mod_exp(bn_out, bn_in, exp, bn_n, ctx)
		&& BN_bn2binpad(bn_out, out, RSA_BYTES) == RSA_BYTES)
		ok = 1;
	BN_free(bn_out);
	BN_free(bn_n);
	BN_free(bn_in);
	BN_CTX_free(ctx);
	return ok;
}

int ACSign_DigestUnit(void *digest, const void *data, unsigned int length)
{
	SHA1(data, length, digest);
	return 1;
}

/* key: n then d. Pads the digest as 00 01 FF..FF 00 <digest> and raises it to d. */
int ACSign_Encrypto(const void *key, void *sign, const void *data, int length)
{
	unsigned char block[RSA_BYTES];
	const unsigned char *n = key;
	BIGNUM *d;
	int ok;

	if (length <= 0 || length > RSA_BYTES - 11)
		return 0;
	block[0] = 0x00;
	block[1] = 0x01;
	memset(block + 2, 0xFF, RSA_BYTES - 3 - length);
	block[RSA_BYTES - 1 - length] = 0x00;
	memcpy(block + RSA_BYTES - length, data, length);

	d = BN_bin2bn(n + RSA_BYTES, RSA_BYTES, NULL);
	ok = modexp(sign, block, n, d);
	BN_clear_free(d);
	return ok;
}

/* key: n. Raises the signature to 65537, checks the padding and copies the digest into dst. */
int ACSign_Decrypto(const void *key, void *dst, const void *sign, int length)
{
	unsigned char block[RSA_BYTES];
	BIGNUM *e = BN_new();
	int ii, ok;

	if (length != RSA_BYTES || e == NULL || !BN_set_word(e, PUBLIC_EXPONENT))
	{
		BN_free(e);
		return 0;
	}
	ok = modexp(block, sign, key, e);
	BN_free(e);
	if (!ok || block[0] != 0x00 || block[1] != 0x01)
		return 0;
	for (ii = 2; ii < RSA_BYTES && block[ii] == 0xFF; ii++)
		;
	if (ii < 10 || ii >= RSA_BYTES || block[ii] != 0x00)
		return 0;
	ii++;
	memcpy(dst, block + ii, RSA_BYTES - ii);
	return RSA_BYTES - ii;
}
