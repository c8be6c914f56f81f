/*
 * Represents a license key as 15 data bytes plus a 3-byte check code, written as 36 hex characters
 * in six groups. fromLicenseString splits a key string into the fields and the check code, while
 * the default constructor and the setters fill the fields when a key is being built.
 * getLicensePart lays the fields out in a fixed 15-byte order, computeChecksum hashes that with a
 * fixed suffix, and iscorrect compares the result with the stored check code. ToString prints only
 * antiTamper and checkCode, never the separate fields, so a builder must set both through
 * setAccountData and setAnotherCode first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Security.Cryptography;

namespace Mellator.License
{
	/// <summary>
	/// Defines a Mellator software license key.
	/// </summary>
	public class LicenseKey
	{
		/// <summary>
		/// Check for license errors.
		/// </summary>
		/// <returns>True if correct license key specified. Otherwise false.</returns>
		public virtual bool iscorrect()
		{
			try
			{
                // A key made by the default constructor has no check code, so it lands in the
                // catch below and reports false.
                if (this.checkCode == null) throw new Exception(Utils.decode("[[[[(EFGHIC(EDJH(ECGH(EBIC"));
				byte[] b = computeChecksum();
				bool check = this.checkCode.SequenceEqual(b);
				return check;
			}
			catch
			{
				// Every failure, including one thrown by computeChecksum, becomes false instead of
				// reaching the caller.
				return false;
			}
		}

		/// <summary>
		/// License key implementation which can use default values.
		/// </summary>
		public LicenseKey()
		{
			// The modifier is part of the hashed data, so two keys with equal fields still get
			// different check codes.
			this.modifier = (byte)tls.Value.Next(256);
			this.accountID = null;
			this.version = null;
			// Six bytes taken from the MD5 of a fresh GUID fill offsets 9 to 14 of the license
			// part.
			this.nonsense = MD5.Create().ComputeHash(Guid.NewGuid().ToByteArray()).Take(6).ToArray();
			this.releaseDate = null;
			this.checkCode = null;
			this.antiTamper = null;
		}

		/// <summary>
		/// License key implementation from a string license key.
		/// </summary>
		/// <exception cref="Mellator.License.LicenseKey.ExInvalidLicenseKeyException">ExInvalidLicenseKeyException exception
		/// on invalid license key.</exception>
		/// <param name="key">License key</param>
		public LicenseKey(string key)
		{
			this.fromLicenseString(key);
		}

		/// <summary>
		/// Parse and check license key.
		/// </summary>
		/// <exception cref="Mellator.License.LicenseKey.ExInvalidLicenseKeyException">ExInvalidLicenseKeyException exception
		/// on invalid license key.</exception>
		/// <param name="key">License key (on 36 char hex representation).</param>
		public void fromLicenseString(string key)
		{
			// After the decoded separator is removed, exactly 36 characters must remain: 30 for
			// data and 6 for the check code.
			String parts = key.Replace(Utils.decode("[[()[[[[[[E"), String.Empty);

			// length check
			if (parts.Length > 36)
			{
				throw new ExInvalidLicenseKeyException(Utils.decode("(CJDIEC(EDGHC(EEOH"));
			}
			else if (parts.Length < 36)
			{
				throw new ExInvalidLicenseKeyException(Utils.decode("(CJDIEC(EDHHC(EFMH"));
			}

			// convert hex
			this.antiTamper = Utils.hexEncode(parts.Substring(0, 30));

			// decode data to parts
			byte[] unscram = Utils.hexEncode(this.antiTamper);

			// separate the parts.
			this.modifier = unscram[0];
			// Offsets into unscram match getLicensePart: modifier 0, account 1 to 2, version 3 to
			// 5, date 6 to 8, nonsense 9 to 14; unscram needs at least 15 bytes or Array.Copy
			// throws.
			this.accountID = new byte[2];
			Array.Copy(unscram, 1, this.accountID, 0, 2);
			this.version = new byte[3];
			Array.Copy(unscram, 3, this.version, 0, 3);
			this.releaseDate = new byte[3];
			Array.Copy(unscram, 6, this.releaseDate, 0, 3);
			this.nonsense = new byte[6];
			Array.Copy(unscram, 9, this.nonsense, 0, 6);

			// separate check code.
			this.checkCode = Utils.hexEncode(parts.Substring(30, 6));
		}

		/// <summary>
		/// Order number from web shop.
		/// </summary>
		public string getAccountID()
		{
			if (this.accountID == null) throw new Exception(Utils.decode("[[[[(CADE(EIMH(ECGH(EOLD"));
			String output = Encoding.UTF8.GetString(this.accountID);
			// Parsed account ids are always two bytes, so a one-byte id comes back padded with a
			// NUL, which is trimmed here.
			output = output.TrimEnd(new char[] { '\0' });
			return output;
		}

		/// <summary>
		/// Set Mellator Web Shop account id
		/// </summary>
		/// <param name="id"></param>
		public void setAccountID(string id)
		{
			byte[] onum = Encoding.UTF8.GetBytes(id);
			// The id must fit the two-byte slot at offsets 1 and 2: "AB" is accepted, "ABC"
			// throws, and one non-ASCII character can already take two or more bytes.
			if (onum.Length > 2)
				throw new Exception(Utils.decode("[[[[-(EDKH(EEHC(EBKFE(CBNF(EAKH(EHMC(EJNJ(EOIHJ(CBODGH(EFJID(EHMDJ(EBF"));
			this.accountID = onum;
		}

		/// <summary>
		/// Version for which the key is valid in x.y.z format.
		/// </summary>
		public string getVersion()
		{
			if (this.version == null) throw new Exception(Utils.decode("[[[[,E@CKH(EOODFH(DHDEEH"));
			String output = Encoding.UTF8.GetString(this.version);
			output = output.TrimEnd(new char[] { '\0' });
			return output;
		}

		/// <summary>
		/// Set Mellator product version in x.y.z format.
		/// </summary>
		/// <param name="id"></param>
		public void setVersion(string id)
		{
			byte[] vers = Encoding.UTF8.GetBytes(id);
			// Up to six UTF-8 bytes are accepted; "1.2.3" is five.
			if (vers.Length > 6)
				throw new Exception(Utils.decode("[[[[-(EDKH(EB@BEAOJEBLFE(EADBDFEHIBGE(-(EHLC(DCJMA(@J@H(FCD"));
			this.version = vers;
		}

		/// <summary>
		/// Release date for Mellator product. Returns null if unlimited release.
		/// </summary>
		public DateTime? getReleaseDate()
		{
			// The three stored bytes are padded with a zero high byte before reading, matching the
			// order written by setReleaseDate; releaseDate must be set, or CopyTo throws. Example:
			// {30,0,0} reads as 30 and gives 2000-01-31.
			byte[] days = new byte[4];
			this.releaseDate.CopyTo(days, 0);
			Int32 d = BitConverter.ToInt32(days, 0);
			// Zero days means no release date, so a date of exactly 2000-01-01 also reads back as
			// null.
			if (d == 0)
			{
				return null;
			}
			DateTime releaseDate = new DateTime(2000, 1, 1);
			releaseDate = releaseDate + new TimeSpan(d, 0, 0, 0);
			return releaseDate;
		}

		/// <summary>
		/// Set release date for Mellator product. Release date = null for unlimited release.
		/// </summary>
		public void setReleaseDate(DateTime? date)
		{
			if (date == null)
			{
				// * for no release date, NULL is returned.

				this.releaseDate = new byte[3];
				return;
			}

			// * for release dates, usable date is stored in number of days from 2000-01-01
			TimeSpan t = date.Value - new DateTime(2000, 1, 1);
			byte[] db = BitConverter.GetBytes(t.Days);
			// The high byte is nonzero for dates before 2000 (negative days) or beyond 16,777,215
			// days, which three bytes cannot hold.
			if (db[3] != 0)
			{
				throw new Exception(Utils.decode("[[[[-(EDKH(EGNEEH(EFDH(ECLG(EFGC(EBMFGH(EDGE(FOLCJ(ENBEJ(EBOG(EMA"));
			}
			this.releaseDate = new byte[] { db[0], db[1], db[2] };
		}


		public void setAnotherCode(byte[] newCode)
		{
			this.checkCode = newCode;
		}

		public byte[] getAccountData()
		{
			return this.antiTamper;
		}

		public void setAccountData(byte[] accountData)
		{
			this.antiTamper = accountData;
		}

		public void setModifier(byte mod)
		{
			this.modifier = mod;
		}

		public void setNonsense(byte[] nons)
		{
			this.nonsense = nons;
		}


		/// <summary>
		/// License key in string form.
		/// </summary>
		public override string ToString()
		{
            // 18 bytes hold 15 data bytes and 3 check bytes; any part not set stays zero.
            byte[] binaryData = new byte[18];
			binaryData.Initialize();
			if (getAccountData() != null)
				getAccountData().CopyTo(binaryData, 0);
			if (this.checkCode != null)
				this.checkCode.CopyTo(binaryData, 15);

			string output = BitConverter.ToString(binaryData);
			output = output.Replace(Utils.decode("[[()[[[[[[E"), String.Empty);

			output = output.Substring(0, 6) + Utils.decode("[[()[[[[[[E")
				+ output.Substring(6, 6) + Utils.decode("[[()[[[[[[E")
				+ output.Substring(12, 6) + Utils.decode("[[()[[[[[[E")
				+ output.Substring(18, 6) + Utils.decode("[[()[[[[[[E")
				+ output.Substring(24, 6) + Utils.decode("[[()[[[[[[E")
				+ output.Substring(30, 6);

			return output;
		}

		#region checksum

		public byte[] computeChecksum()
		{
			// These suffix bytes go into every hash, so changing them changes every check code.
			byte[] name_company = Encoding.UTF8.GetBytes(Utils.decode("\"!%$!"));

			byte[] hashdata = new byte[15 + name_company.Length];

			// hex license data
			this.getLicensePart().CopyTo(hashdata, 0);

			// name, company name
			name_company.CopyTo(hashdata, 15);

			// Only the first three hash bytes are kept, the same length as the check code parsed
			// from a key.
			byte[] hash = MD5.Create().ComputeHash(hashdata).Take(3).ToArray();

			return hash;
		}

		/// <summary>
		/// Get bytes used for license key check sum validation.
		/// </summary>
		/// <returns>Bytes</returns>
		public byte[] getLicensePart()
		{
			// The array starts zeroed, so a null field leaves its slot as zeros in the hashed
			// data.
			byte[] hashdata = new byte[15];
			hashdata.Initialize();
			hashdata[0] = this.modifier;
			if (accountID != null)
				this.accountID.CopyTo(hashdata, 1);
			if (this.version != null)
				this.version.CopyTo(hashdata, 3);
			if (this.releaseDate != null)
				this.releaseDate.CopyTo(hashdata, 6);
			if (this.nonsense != null)
				this.nonsense.CopyTo(hashdata, 9);

			return hashdata;
		}

		#endregion


		#region License data

		private byte modifier;

		private byte[] accountID;

		private byte[] version;

		private byte[] nonsense;

		private byte[] releaseDate;

		private byte[] checkCode;

		private byte[] antiTamper;

		#endregion

        /// <summary>
        /// Each thread gets its own Random, because a single Random shared between threads is not
        /// thread-safe.
        /// </summary>
        private static readonly ThreadLocal<Random> tls = new ThreadLocal<Random>(() => new Random());

        /// <summary>
        /// This exception is thrown if a license key check fails.
        /// </summary>
        [Serializable]
        public sealed class ExInvalidLicenseKeyException : Exception
        {
            public ExInvalidLicenseKeyException()
            {
            }
            public ExInvalidLicenseKeyException(string message)
              : base(message)
            {
            }
            /// <summary>
            /// The message is built with string.Format from format and args.
            /// </summary>
            public ExInvalidLicenseKeyException(string format, params object[] args)
              : base(string.Format(format, args))
            {
            }
            public ExInvalidLicenseKeyException(string message, Exception innerException)
              : base(message, innerException)
            {
            }
            public ExInvalidLicenseKeyException(string format, Exception innerException, params object[] args)
              : base(string.Format(format, args), innerException)
            {
            }
            protected ExInvalidLicenseKeyException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
              : base(info, context)
            {
            }
        }

	}
}
