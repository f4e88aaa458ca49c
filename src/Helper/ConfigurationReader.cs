/*
 * Reads a text file packed in an Android application's assets through a jar:file URL, and hands
 * text content to a callback one line at a time.
 */
using System;
using System.IO;
using UnityEngine;

namespace Helper
{
    /// <summary>
    /// 读取配置文件
    /// </summary>
    public class ConfigurationReader
    {
        /// <summary>
        /// 读取配置文件并且返回配置文件的内容
        /// </summary>
        public static string GetConfigFile(string fileName)
        {
            //从安卓包内的assets目录读取文件
            string path = "jar:file://" + Application.dataPath + "!/assets/" + fileName;

            WWW www = new WWW(path);
            // Loops until the WWW request completes, so the call blocks the calling thread until
            // the text is ready.
            while (true)
            {
                if (www.isDone == true)
                {
                    return www.text;
                }
            }//WWW读取配置文件信息
        }//读取配置文件并且返回配置文件的内容

        /// <summary>
        /// 逐行处理配置文件的内容
        /// </summary>
        public static void Reader(string fileContent, Action<string> handler)
        {
            using (StringReader strreader = new StringReader(fileContent))
            {
                string line;
                // ReadLine strips line endings and returns null after the last line, which ends
                // the loop.
                while ((line = strreader.ReadLine()) != null)
                {
                    handler(line);
                }
            }
        }
    }
}
