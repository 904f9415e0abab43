// Stand-in for the host IDE's SDK: components, messages and the language model's scanner.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace _3S.CoDeSys.Core.Components
{
    [AttributeUsage(AttributeTargets.Class)]
    public class TypeGuidAttribute : Attribute
    {
        public TypeGuidAttribute(string stGuid)
        {
            Guid = new Guid(stGuid);
        }

        public Guid Guid { get; }
    }

    public class ComponentManager
    {
        public static ComponentManager Singleton { get; } = new ComponentManager();

        public InstanceFactory InstanceFactory { get; } = new InstanceFactory();
    }

    public class InstanceFactory
    {
        Dictionary<string, object> m_systemInstances = new Dictionary<string, object>();

        /// <summary>Called by the host.</summary>
        public void RegisterSystemInstance(string stTypeName, object instance) => m_systemInstances[stTypeName] = instance;

        public object GetSystemInstance(string stTypeName) => m_systemInstances[stTypeName];
    }
}

namespace _3S.CoDeSys.Core
{
    public static class Engine
    {
        public static MessageService MessageService { get; } = new MessageService();
    }

    public class MessageService
    {
        /// <summary>
        /// Writes the message to standard error, where the host's message service shows it to the
        /// user. The tests read errors from here.
        /// </summary>
        public void Error(string stMessage) => Console.Error.WriteLine(stMessage);
    }
}

namespace _3S.CoDeSys.Core.SystemInstances
{
    using _3S.CoDeSys.Core.LanguageModel;

    public static class SystemInstances
    {
        public static LanguageModelManager LanguageModelMgr { get; } = new LanguageModelManager();
    }
}

namespace _3S.CoDeSys.Core.LanguageModel
{
    public enum TokenType { Identifier, Keyword }

    public interface IToken
    {
        TokenType Type { get; }
    }

    public interface IScanner
    {
        void GetNext(ref IToken token);
    }

    public class LanguageModelManager
    {
        public IScanner CreateScanner(string stText, bool b1, bool b2, bool b3, bool b4) => new Scanner(stText);
    }

    /// <summary>
    /// Reads the first word of its text: a keyword or elementary data type of IEC 61131-3, else a name.
    /// </summary>
    internal class Scanner : IScanner, IToken
    {
        static readonly string[] s_keywords = ("IF THEN ELSIF ELSE END_IF CASE OF END_CASE FOR TO BY DO END_FOR WHILE END_WHILE " +
            "REPEAT UNTIL END_REPEAT EXIT RETURN VAR VAR_INPUT VAR_OUTPUT VAR_IN_OUT VAR_GLOBAL END_VAR CONSTANT RETAIN " +
            "PROGRAM END_PROGRAM FUNCTION END_FUNCTION FUNCTION_BLOCK END_FUNCTION_BLOCK TYPE END_TYPE STRUCT END_STRUCT " +
            "ARRAY TASK RESOURCE CONFIGURATION END_CONFIGURATION AND OR XOR NOT MOD TRUE FALSE BOOL BYTE WORD DWORD LWORD " +
            "SINT INT DINT LINT USINT UINT UDINT ULINT REAL LREAL TIME DATE STRING WSTRING").Split(' ');

        string m_stText;

        internal Scanner(string stText)
        {
            m_stText = stText;
        }

        public TokenType Type { get; private set; }

        /// <summary>
        /// Ignores CreateScanner's four flags. Each call classifies the same upper-cased first word
        /// and returns the scanner itself, whereas the host's scanner steps through the text token
        /// by token.
        /// </summary>
        public void GetNext(ref IToken token)
        {
            string stWord = Regex.Match(m_stText, @"^\w*").Value.ToUpperInvariant();
            Type = Array.IndexOf(s_keywords, stWord) >= 0 ? TokenType.Keyword : TokenType.Identifier;
            token = this;
        }
    }
}
