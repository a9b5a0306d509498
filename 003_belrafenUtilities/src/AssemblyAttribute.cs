/*
 * Reads an assembly's descriptive metadata as attribute objects. Most getters ask the assembly for
 * its own custom attributes of one type and return the attribute only when exactly one is found,
 * otherwise null. Culture and version are read instead from the assembly's name and wrapped in
 * newly built attribute objects, so those two getters never return null.
 */
using System;

namespace belrafen.Utilities
{
    using System.Reflection;

    [Serializable]
    public static class AssemblyAttribute
    {
        public static AssemblyTitleAttribute GetAssemblyTitleAttribute(Assembly assembly)
        {
            AssemblyTitleAttribute attribute = null;

            // With false, only attributes declared on this assembly are asked for; the length
            // check turns an empty array, or any count other than one, into a null result.
            object[] asmattr = assembly.GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
            if (asmattr != null && asmattr.Length == 1)
            {
                attribute = asmattr[0] as AssemblyTitleAttribute;
            }

            return attribute;
        }

        public static AssemblyProductAttribute GetAssemblyProductAttribute(Assembly assembly)
        {
            AssemblyProductAttribute attribute = null;

            object[] asmattr = assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false);
            if (asmattr != null && asmattr.Length == 1)
            {
                attribute = asmattr[0] as AssemblyProductAttribute;
            }

            return attribute;
        }

        public static AssemblyDescriptionAttribute GetAssemblyDescriptionAttribute(Assembly assembly)
        {
            AssemblyDescriptionAttribute attribute = null;

            object[] asmattr = assembly.GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
            if (asmattr != null && asmattr.Length == 1)
            {
                attribute = asmattr[0] as AssemblyDescriptionAttribute;
            }

            return attribute;
        }

        public static AssemblyConfigurationAttribute GetAssemblyConfigurationAttribute(Assembly assembly)
        {
            AssemblyConfigurationAttribute attribute = null;

            object[] asmattr = assembly.GetCustomAttributes(typeof(AssemblyConfigurationAttribute), false);
            if (asmattr != null && asmattr.Length == 1)
            {
                attribute = asmattr[0] as AssemblyConfigurationAttribute;
            }

            return attribute;
        }

        public static AssemblyCompanyAttribute GetAssemblyCompanyAttribute(Assembly assembly)
        {
            AssemblyCompanyAttribute attribute = null;

            object[] asmattr = assembly.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
            if (asmattr != null && asmattr.Length == 1)
            {
                attribute = asmattr[0] as AssemblyCompanyAttribute;
            }

            return attribute;
        }

        public static AssemblyCopyrightAttribute GetAssemblyCopyrightAttribute(Assembly assembly)
        {
            AssemblyCopyrightAttribute attribute = null;

            object[] asmattr = assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
            if (asmattr != null && asmattr.Length == 1)
            {
                attribute = asmattr[0] as AssemblyCopyrightAttribute;
            }

            return attribute;
        }

        public static AssemblyTrademarkAttribute GetAssemblyTrademarkAttribute(Assembly assembly)
        {
            AssemblyTrademarkAttribute attribute = null;

            object[] asmattr = assembly.GetCustomAttributes(typeof(AssemblyTrademarkAttribute), false);
            if (asmattr != null && asmattr.Length == 1)
            {
                attribute = asmattr[0] as AssemblyTrademarkAttribute;
            }

            return attribute;
        }

        /// <summary>
        /// A new attribute is built on each call and is never null; the culture name of the
        /// assembly name is passed through as it is.
        /// </summary>
        public static AssemblyCultureAttribute GetAssemblyCultureAttribute(Assembly assembly)
        {
            // The culture is kept in the assembly name, not as a custom attribute.
            return new AssemblyCultureAttribute(assembly.GetName().CultureName);
        }

        /// <summary>
        /// Also built fresh on each call, from the Version object's string form.
        /// </summary>
        public static AssemblyVersionAttribute GetAssemblyVersionAttribute(Assembly assembly)
        {
            // The version is kept in the assembly name, not as a custom attribute.
            return new AssemblyVersionAttribute(assembly.GetName().Version.ToString());
        }

        /// <summary>
        /// The file version is an ordinary custom attribute, unlike the assembly version above, so
        /// it uses the single-match lookup and may return null.
        /// </summary>
        public static AssemblyFileVersionAttribute GetAssemblyFileVersionAttribute(Assembly assembly)
        {
            AssemblyFileVersionAttribute attribute = null;

            object[] asmattr = assembly.GetCustomAttributes(typeof(AssemblyFileVersionAttribute), false);
            if (asmattr != null && asmattr.Length == 1)
            {
                attribute = asmattr[0] as AssemblyFileVersionAttribute;
            }

            return attribute;
        }

    }
}
