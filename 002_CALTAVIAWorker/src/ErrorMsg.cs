/*
 * Describes an error as a string code paired with a message object of any type. The constructor is
 * private, so instances come only from the static factories. ForException files an exception under
 * the EXCEPTION code, and DEF is one shared default instance.
 */
using System;

namespace CALTAVIA.Worker
{
    namespace Yield
    {
        /// <summary>
        /// 错误信息
        /// </summary>
        public class ErrorMsg
        {
            public const string CODE_EXCEPTION = "EXCEPTION";
            public static readonly ErrorMsg DEF = new ErrorMsg("DEFAULT_ERROR", "默认错误");

            /// <summary>
            /// 错误代码
            /// </summary>
            public string Code { get; private set; }

            /// <summary>
            /// 关于错误的具体描述
            /// </summary>
            public object Msg { get; private set; }

            /// <summary>
            /// 获取具体类型的Msg
            /// </summary>
            public T MsgAs<T>() {
                // A plain cast: it throws InvalidCastException when Msg is not a T.
                return (T)Msg;
            }

            private ErrorMsg(string code, object msg) {
                Code = code;
                Msg = msg;
            }

            public static ErrorMsg ForCode(string code, object msg=null) {
                return new ErrorMsg(code, msg);
            }

            public static ErrorMsg ForException(Exception e) {
                // The exception object itself becomes Msg, so MsgAs<Exception>() recovers it.
                return ForCode(CODE_EXCEPTION, e);
            }

        }
    }
}
