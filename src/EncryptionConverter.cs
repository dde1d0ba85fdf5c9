/*
 * EF Core string converter that encrypts and decrypts through delegates assigned at runtime.
 */
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using System;

namespace Oblalix.Web.Common
{
    public partial class EncryptionConverter : ValueConverter<string, string>
    {
        public static Func<string, string> EncryptFunc { get; set; }
        public static Func<string, string> DecryptFunc { get; set; }

        /// <summary>
        /// The statics are read on each call, so delegates set after construction still apply.
        /// </summary>
        public EncryptionConverter() : base(v => EncryptFunc(v), v => DecryptFunc(v))
        {
        }
    }
}
