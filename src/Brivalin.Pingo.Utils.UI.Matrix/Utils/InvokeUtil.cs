/*
 * Loads types from DLLs beside the application by reflection, then calls their static methods or
 * creates instances. Class names are "TypeName,DllName" strings, and FindDll resolves the DLL name
 * to a path under bin, plugin or the startup folder. InvokeWebService and InvokeUrlService wrap
 * InvokeStaticMethod: they log the call, convert the result and turn exceptions into empty
 * results.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Brivalin.Frame.Utils;

using Ats.Foundation.Utils.Logger;
using Ats.Message;

namespace Brivalin.Pingo.Utils.UI.Matrix.Utils
{
    public class InvokeUtil
    {
        /// <summary>
        ///反射调用静态方法
        /// </summary>
        /// <param name="className">全名,dll (System.Text.Encoding,System.dll)</param>
        /// <param name="methodName">方法名</param>
        /// <param name="args">参数</param>
        /// <returns></returns>
        public static object InvokeStaticMethod(string className, string methodName, object[] args)
        {
            // Only the first two comma-separated parts are used; a name without a comma throws
            // IndexOutOfRangeException at array[1].
            string[] array = className.Split(new char[]
            {
                ','
            });
            Assembly assembly = Assembly.LoadFrom(Application.StartupPath + FindDll(array[1]));
            Type type = assembly.GetType(array[0]);

            // GetMethod finds a public method by name, and invoking with a null target works only
            // for static methods.
            MethodInfo method = type.GetMethod(methodName);
            return method.Invoke(null, args);
        }


        public static String FindDll(String dllName)
        {
            // For name X, probes StartupPath + "/bin/X.dll", then "/plugin/X.dll", and otherwise
            // returns "/X.dll" without checking that it exists; the result is always relative and
            // starts with a slash.
            String name = "/bin/" + dllName + ".dll";
            if (System.IO.File.Exists(Application.StartupPath + name))
            {
                return name;
            }

            name = "/plugin/" + dllName + ".dll";
            if (System.IO.File.Exists(Application.StartupPath + name))
            {
                return name;
            }
            return "/" + dllName + ".dll";
        }

        /// <summary>
        /// 动态装载类
        /// </summary>
        /// <param name="className"></param>
        /// <returns></returns>
        public static object CreateInstance(string className)
        {
            String[] array = className.Split(new char[]
			{
				','
			});

            // The relative path from FindDll goes to ClassUtil without Application.StartupPath in
            // front, unlike in InvokeStaticMethod.
            array[1] = FindDll(array[1]);

            return ClassUtil.CreateInstance(array[0], array[1]);
        }

        /// <summary>
        /// 调用主站Webservice方法。
        /// </summary>
        /// <param name="className">Webservice类</param>
        /// <param name="methodName">方法名</param>
        /// <param name="args">参数列表</param>
        /// <returns>返回调用过后的内容。目前只支持调用返回ATSFeedMessage内容的方法</returns>
        public static string InvokeWebService(string className, string methodName, object[] args)
        {
            String retstr = "";
            try
            {
                LoggerManager.Instance().GetRootLogger().Debug("InvokeWebService: " + className + " -- " + methodName);
                object retobj = InvokeStaticMethod(className, methodName, args);

                // Strings pass through and ATSFeedMessage results become XML; any other result,
                // including null, leaves the empty string.
                if (retobj is string)
                {
                    retstr = retobj as string;
                } 
                else if (retobj is ATSFeedMessage)
                {
                    retstr = (retobj as ATSFeedMessage).ToXML();
                }
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed, so callers get "" both for failures and for
                // empty replies.
                LoggerManager.Instance().GetRootLogger().Error(e, e);
            }
            return retstr;

        }
        public static List<Hashtable> InvokeUrlService(string className, string methodName, object[] args)
        {
            List<Hashtable> retstrlist = new List<Hashtable>();
            try
            {
                LoggerManager.Instance().GetRootLogger().Debug("InvokeUrlService: " + className + " -- " + methodName);
                object retobj = InvokeStaticMethod(className, methodName, args);

                // Any result that is not a List<Hashtable> yields the empty list, and so does a
                // logged exception.
                if (retobj is List<Hashtable>)
                {
                    retstrlist = retobj as List<Hashtable>;
                }
            }
            catch (Exception e)
            {
                LoggerManager.Instance().GetRootLogger().Error(e, e);
            }
            return retstrlist;

        }
    }
}
