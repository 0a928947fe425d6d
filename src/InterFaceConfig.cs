using System.Reflection;
using CheckUpInterFace;

namespace CheckUpInterFace
{
    /// <summary>
    /// 接口配置文件
    /// </summary>
    public class InterFaceConfig
    {
        public InterFaceConfig()
        { }

        /// <summary>
        /// 体检接口实例化
        /// </summary>
        public ICheckUp CheckUpConfig(string className)
        {
            // className is the type name without the namespace, for example "RegInfo_PelsaVo".
            string assemblyClassName = "CheckUpInterFace." + className;
            // CreateInstance returns null when the type is not found, so callers get null. A type
            // that does not implement ICheckUp throws InvalidCastException.
            ICheckUp ct = (ICheckUp)Assembly.Load("CheckUpInterFace").CreateInstance(assemblyClassName);
            return ct;         
        }

        /// <summary>
        /// 发卡机实例化
        /// </summary>
        public ICard CardConfig(string className)
        {
            string assemblyClassName = "CheckUpInterFace." + className;
            // Same lookup as above for card readers. An unknown name gives null.
            ICard ct = (ICard)Assembly.Load("CheckUpInterFace").CreateInstance(assemblyClassName);
            return ct;
        }
    }
}
