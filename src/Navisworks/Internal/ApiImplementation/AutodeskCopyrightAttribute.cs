using System;
using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyVersion("24.0.0.0")]

namespace Autodesk.Navisworks.Internal.ApiImplementation
{
    /// <summary>
    /// With AllowMultiple false, the compiler rejects a second copy on one assembly.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
    public sealed class AutodeskCopyrightAttribute : Attribute
    {
        /// <summary>
        /// Every read returns the same literal, since the class has no fields.
        /// </summary>
        public string Text
        {
            get { return "Copyright 2010 Example Vendor, Inc.  All rights reserved. This computer source code and related instructions and comments are the unpublished confidential and proprietary information of Example Vendor, Inc. and are protected under United States and foreign intellectual property laws. They may not be disclosed to, copied or used by any third party without the prior written consent of Example Vendor, Inc."; }
        }
    }
}
