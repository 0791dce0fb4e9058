/*
 * Builds a SQL decimal column-type string from a precision and a scale. It also offers two
 * PropertyBuilder extensions: one sets that column type, the other marks a property as not
 * required.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using System;

namespace Client.VALNENEX.Context.Helper
{
    public static class PropertyBuilderColumType
    {
        private const string Decimal = "decimal({0},{1})";
        /// <summary>
        /// For example, precision 1 and scale 0 give "decimal(1,0)". The byte parameters keep both
        /// values between 0 and 255.
        /// </summary>
        public static string GetDecimal(byte precision, byte scale) => string.Format(Decimal, precision, scale);
    }
    public static class PropertyBuilderExtensions
    {
        //Extensão para propriedade decimal
        public static PropertyBuilder HasPrecision(this PropertyBuilder propertyBuilder, byte precision, byte scale)
        {
            return propertyBuilder
                .HasColumnType(PropertyBuilderColumType.GetDecimal(precision, scale));
        }
        public static PropertyBuilder IsOptional(this PropertyBuilder propertyBuilder)
        {
            return propertyBuilder.IsRequired(false);
        }

    }
}
