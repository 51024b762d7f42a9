/*
 * Queues file downloads and runs them one at a time through a single reused WebClient. AddTask
 * appends a Task, and when nothing is running popUpDownLoad takes the oldest task and starts an
 * asynchronous download with that Task as its user state. The progress and completion handlers
 * read the Task back from e.UserState to call its callbacks. On completion the busy flag is
 * cleared and the next queued task is started. Once the queue is empty and nothing new is running,
 * the client is cancelled and disposed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace EvtaRen
{
    public class DownLoadMgr : EvtaRen.Singleton< DownLoadMgr >
    {
        public class Task
        {
            public Task(string url, string localPath,
                        Action< Task, DownloadProgressChangedEventArgs > progressFun,
                        Action< bool, Task > completeFun)
            {
                _url = url;
                _localPath = localPath;
                _progressFun = progressFun;
                _completeFun = completeFun;
            }
            
            public string _url;
            public string _localPath;
            public Action<Task, DownloadProgressChangedEventArgs> _progressFun;
            public Action<bool, Task> _completeFun;
        }
        
        public void AddTask(string url, string localPath,
                                Action< Task, DownloadProgressChangedEventArgs > progressFun,
                                Action< bool, Task > completeFun)
        {
            // Replaces the process-wide ServicePointManager callback on every call, so the rule
            // covers every HTTPS request the app makes: a certificate is accepted only when there
            // are no policy errors.
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(MyRemoteCertificateValidationCallback);
            m_taskSet.Add(new Task(url, localPath, progressFun, completeFun));
            
            // While a download is running the new task just waits, and DownloadFileCompleted
            // starts it later.
            if (!m_bWorking)
            {
                popUpDownLoad();
            }
        }

        public void StopAllTask()
        {
            // The queue is emptied before cancelling, so if a completion event still arrives for
            // the cancelled download, it finds nothing more to start.
            m_taskSet.Clear();
            OnDestroy();
        }
        
        public bool MyRemoteCertificateValidationCallback(System.Object sender, X509Certificate certificate,
                                                          X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }
        
        private void OnDestroy()
        {
            if (null != m_webClient)
            {
                m_webClient.CancelAsync();
                m_webClient.Dispose();
                m_webClient = null;
            }
        }
        
        private void popUpDownLoad()
        {
            if (!m_bWorking && m_taskSet.Count > 0)
            {
                m_bWorking = true;
                
                // Index 0 holds the oldest entry, so tasks run first in, first out.
                Task task = m_taskSet[ 0 ];
                m_taskSet.RemoveAt(0);
                try
                {
                    DownLoad(task);
                }
                catch (Exception)
                {
                    // A task that cannot start has left the queue; the next AddTask starts again.
                    m_bWorking = false;
                    throw;
                }
            }
        }
        
        private void DownLoad(Task task)
        {
            // The client is built once and reused across tasks, and handlers are attached only
            // here, so each event reaches them once.
            if (null == m_webClient)
            {
                m_webClient = new WebClient();
                m_webClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(DownloadProgressChanged);
                m_webClient.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(DownloadFileCompleted);
            }
            
            Uri uri = new Uri(task._url);
            // The Task goes in as the user token, and both handlers read it back from e.UserState.
            m_webClient.DownloadFileAsync(uri, task._localPath, task);
        }
        
        private void DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            Task task = e.UserState as Task;
            
            if (null == task)
            {
                return;
            }
            
            if (null != task._progressFun)
            {
                task._progressFun(task, e);
            }
        }
        
        private void DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            // The flag is cleared before the callback runs, so a completeFun that calls AddTask
            // starts its task at once. That new download sets m_bWorking again, which stops the
            // else-if below from disposing the client it is using.
            m_bWorking = false;
            
            Task task = e.UserState as Task;
            
            if (null == task)
            {
                return;
            }
            
            bool success = true;
            
            // A cancelled download counts as a failure, and the log shows "null" when there is no
            // error object.
            if (null != e.Error || e.Cancelled)
            {
                success = false;
                
                UnityEngine.Debug.LogError(string.Format("down load fail! url={0}, error={1})", task._url, (null != e.Error) ? e.Error.Message : "null"));
            }
            
            if (null != task._completeFun)
            {
                task._completeFun(success, task);
            }
            
            if (m_taskSet.Count > 0)
            {
                popUpDownLoad();
            }
            else if (!m_bWorking)
            {
                OnDestroy();
            }
        }
        
        private WebClient m_webClient = null;
        private bool m_bWorking = false;
        private List<Task> m_taskSet = new List<Task>();
        private string m_targetPath;
    }
}
