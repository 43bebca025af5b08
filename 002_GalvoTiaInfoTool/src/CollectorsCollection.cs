/*
 * Builds the list of report sections by reflection. The constructor scans every type in the
 * running assembly, keeps the non-abstract ones whose base-class chain reaches BaseCollector, and
 * creates one instance of each through its parameterless constructor. ToArray hands them out as a
 * typed array, in the order GetTypes returned the types.
 */
#region Using Directives

using System;
using System.Collections;
using System.Reflection;
using GalvoTia.InfoTool.Collecters;
using GalvoTia.Utilities.Logger;
using Logger = GalvoTia.Utilities.Logger;

#endregion

namespace GalvoTia.InfoTool
{
    internal class CollectorsCollection
    {
        #region Members

        /// <summary>
        /// Holds only BaseCollector instances; the cast in ToArray relies on that.
        /// </summary>
        private ArrayList _list = new ArrayList();

        private static readonly ClassName _className = new ClassName("InfoTool.CollectorsCollection");

        #endregion

        #region Constructor

        internal CollectorsCollection()
        {
            Logger.Logger.LogInfo(_className, "CollectorsCollection.CollectorsCollection() called");

            Type[] types = Assembly.GetExecutingAssembly().GetTypes();

            foreach (Type type in types)
            {
                bool isCollector = IsCollector(type);
                bool isAbstractClass = type.IsAbstract;

                if (isCollector && (!isAbstractClass))
                {
                    // GetConstructor with an empty type array finds only a public parameterless
                    // constructor.
                    ConstructorInfo ctor = type.GetConstructor(new Type[0]);

                    _list.Add(ctor.Invoke(new object[0]));
                }
            }
        }

        /// <summary>
        /// Checks if a type is derived from BaseCollector.
        /// </summary>
        /// <param name="type">The type to check</param>
        /// <returns>True if the type is derived from BaseCollector, False o/w</returns>
        private bool IsCollector(Type type)
        {
            Logger.Logger.LogInfo(_className, "CollectorsCollection.IsCollector called. type: {0}", type);
            // Walks up BaseType one level per call. For example, LogsCollector leads to
            // DirectoryCollector and then to BaseCollector, which returns true, while a plain
            // class reaches Object and returns false.
            if (type == typeof(Object))
            {
                Logger.Logger.LogInfo(_className, "CollectorsCollection.IsCollector type: {0} is NOT a collector.", type);
                return false;
            }

            if (type == typeof(BaseCollector))
            {
                Logger.Logger.LogInfo(_className, "CollectorsCollection.IsCollector type: {0} is a collector.", type);
                return true;
            }

            Logger.Logger.LogInfo(_className, "CollectorsCollection.IsCollector Calling base type. type: {0}, baseType: {1}", type, type.BaseType);
            return IsCollector(type.BaseType);
        }

        #endregion

        #region Methods
        #region Internal

        internal BaseCollector[] ToArray()
        {
            Logger.Logger.LogInfo(_className, "CollectorsCollection.ToArray called.");
            // A typed cast of the stored objects, so callers get BaseCollector[] rather than
            // object[].
            return (BaseCollector[])_list.ToArray(typeof(BaseCollector));
        }

        #endregion
        #endregion
    }
}
