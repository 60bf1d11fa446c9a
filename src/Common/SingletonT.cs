using System.Reflection;

namespace RALRIZA.Common
{
    public sealed class AppShowError
    {
        ///<summary>
        ///true 只为服务环境的时候，就抢掉对话框消息
        ///</summary>
        public static bool _isService = true;

        /// <summary>
        /// This property wraps _isService. SingletonT reads the field directly, so both routes
        /// affect the same setting.
        /// </summary>
        public static bool isService
        {
            get
            {
                return _isService;
            }
            set
            {
                _isService = value;
            }
        }
    }

    /// <summary>
    /// 这是单态泛型类.
    /// 注意: T 必须要有无参的构造函数
    /// </summary>
    public sealed class SingletonT<T> where T : class
    {
        /// <summary>
        /// This holds one instance per closed generic type, for example one for SingletonT&lt;A&gt;
        /// and a separate one for SingletonT&lt;B&gt;.
        /// </summary>
        private static T _this;

        /// <summary>
        ///  添加一个私有构造函数来抑止此类的默认构造函数的生成
        /// </summary>
        private SingletonT()
        {
        }

        static SingletonT() //MSDN 静态构造函数仅用于初始化类
        {
            _this = default(T);
        }

        public static T Instance
        {
            get
            {
                // This doesn't need to be in the lock if
                // the object should be created at load time.
               // 在构造对象的时候这个lock不必放在这儿
                if (_this == null)
                {
                    // Several threads might be waiting when the
                    // singleton is being constructed. This lock
                    // makes sure only one thread can construct
                    // the single instance.
                    //不同的线程可能会被等待在被构造的单件之
                    //这个锁确保只有一个线程可以构建这个单件之
                    lock (typeof(T))
                    {
                        // This check will ensure that only the
                        // first thread creates the object.
                        if (_this == null)
                        {
                            // Create the object.
                            try
                            {
                                // NonPublic together with Instance also finds a non-public
                                // parameterless constructor, which lets T hide its constructor
                                // from other callers.
                                _this = typeof(T).InvokeMember(typeof(T).Name,
                                    BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public |
                                    BindingFlags.CreateInstance |
                                    BindingFlags.OptionalParamBinding,
                                    null, null, null) as T;
                            }
                            catch (System.Exception e) //InvokeMember 失败
                            {
                                // The dialog shows the full exception text; the thrown exception
                                // carries the type name and wraps the original exception.
                                string msg = "SingletonT<T>:: Create Object Exeption [" + typeof(T).Name + "]\n"
                                              + e.ToString();
                                if (!AppShowError._isService)
                                {
                                    System.Windows.Forms.MessageBox.Show(msg);
                                }
                                // _this stays null after a failure, so the next access tries to
                                // create the object again.
                                throw new System.Exception("SingletonT<T> Create Object Exeption [" + typeof(T).Name + "]", e);
                            }

                            // The null check guards against the result of the as cast to T being
                            // null.
                            if (null == _this)
                            {
                                string msg = "SingletonT<T> Null Onbject Exeption [" +
                                                typeof(T).Name + "]\n";
                                if (!AppShowError._isService)
                                {
                                    System.Windows.Forms.MessageBox.Show(msg);
                                }
                                throw new System.Exception(msg);
                            }
                        }
                    }
                }
                return _this;
            }
        }
    }
}
