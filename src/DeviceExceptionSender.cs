/*
 * Records every Unity log message in a bounded history. On each Error-type message, it emails that
 * history, with device details, over SMTP from the configured address to the same address. The
 * object survives scene loads. The log callback is attached in OnEnable and detached in OnDisable,
 * so the history only grows while the component is enabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Net.Mail;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class DeviceExceptionSender : MonoBehaviour
{
    [SerializeField]
    private string m_email = string.Empty;
    [SerializeField]
    private string m_password = string.Empty;
    [SerializeField]
    private string m_smtpServerHost = "smtp.gmail.com";
    [SerializeField]
    private int m_smtpServerPort = 587;
    /// <summary>
    /// Caps the stored entries: once the cap is exceeded, the oldest entry is dropped, so a cap of
    /// 30 keeps the latest 30.
    /// </summary>
    [SerializeField]
    private int m_logMaximumNumberOfStore = 30;


    private Text m_notificationText;
    private List<string> m_logHistories;

    private void Awake()
    {
        // Awake runs before OnEnable, so the history list exists before the first log callback can
        // arrive.
        DontDestroyOnLoad(this);
        initializeLogHistories();
    }

    private void initializeLogHistories()
    {
        m_logHistories = new List<string>();
    }

    private void CreateUI()
    {
        Canvas canvas = generateCanvas(transform);
        m_notificationText = generateNotificationText(canvas.transform);
    }

    private Canvas generateCanvas(Transform parent)
    {
        GameObject canvasGameObject = new GameObject("Canvas");
        canvasGameObject.transform.SetParent(parent);
        Canvas canvas = canvasGameObject.AddComponent<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceOverlay;
        // The highest sorting order puts this overlay canvas above every other canvas.
        canvas.sortingOrder = int.MaxValue;
        return canvas;
    }

    private Text generateNotificationText(Transform parent)
    {
        GameObject textGameObject = new GameObject("Text");
        Text text = textGameObject.AddComponent<Text>();
        Outline outline = textGameObject.AddComponent<Outline>();
        text.text = string.Empty;
        Font font = (Font)Resources.GetBuiltinResource(typeof(Font), "Arial.ttf");
        text.font = font;
        text.fontSize = 20;
        text.fontStyle = FontStyle.Normal;
        text.alignment = TextAnchor.LowerLeft;
        // A zero pivot and zero anchors pin the text to the screen's lower-left corner.
        text.rectTransform.pivot = Vector2.zero;
        text.rectTransform.anchorMin = Vector2.zero;
        text.rectTransform.anchorMax = Vector2.zero;
        text.horizontalOverflow = HorizontalWrapMode.Overflow;
        text.verticalOverflow = VerticalWrapMode.Overflow;
        text.raycastTarget = false;
        textGameObject.transform.SetParent(parent, false);
        return text;
    }

    private void OnEnable()
    {
        Application.logMessageReceived += logMessageReceived;
    }

    private void OnDisable()
    {
        Application.logMessageReceived -= logMessageReceived;
    }

    private void logMessageReceived(string condition, string stackTrace, LogType logType)
    {
        // Each entry combines the local time, the log type, the message and the stack trace.
        string log = string.Format("\n\n DeviceTime : {0}\n\n{1} \n{2}\nStackTrace :\n{3}\n", DateTime.Now.ToString(), logType.ToString(), condition, stackTrace);
        addLogHistory(log);
        // Only LogType.Error triggers a send. Exception, Assert, Warning and Log entries are
        // stored and go out with the next error's mail.
        if (logType == LogType.Error)
        {
            SendEmail();
        }
    }

    private void addLogHistory(string log)
    {
        m_logHistories.Add(log);
        // This check runs after every add, so the count never exceeds the cap by more than one
        // before trimming.
        if (m_logHistories.Count > m_logMaximumNumberOfStore)
        {
            m_logHistories.RemoveAt(0);
        }
    }

    private void SendEmail()
    {
        SmtpClient client = new SmtpClient(m_smtpServerHost);
        client.Port = m_smtpServerPort;
        client.Credentials = new NetworkCredential(m_email, m_password);
        client.EnableSsl = true;
        // Replaces the process-wide certificate callback on every send; it accepts a server
        // certificate only when there are no SSL policy errors.
        ServicePointManager.ServerCertificateValidationCallback = delegate (object s, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        };
        client.SendCompleted += sendCompleted;
        // SendAsync returns at once; sendCompleted runs when the send finishes, whether or not it
        // succeeded.
        client.SendAsync(getMailMessage(), null);
        setNotificationText("오류 로그 전송 중..");
    }

    private void sendCompleted(object sender, AsyncCompletedEventArgs e)
    {
        setNotificationText("오류 로그 전송 완료");
    }

    private MailMessage getMailMessage()
    {
        MailMessage mailMessage = new MailMessage();
        mailMessage.From = new MailAddress(m_email);
        mailMessage.To.Add(m_email);
        mailMessage.Subject = string.Format("ERROR : {0}", Application.productName);
        mailMessage.Body = getLogHistoriesString();

        return mailMessage;
    }

    private string getLogHistoriesString()
    {
        string systemStatus
            = string.Format("deviceName - {0}\n" +
                            "deviceUniqueIdentifier - {1}\n" +
                            "deviceModel - {2}\n" +
                            "deviceType - {3}\n" +
                            "operatingSystem - {4}\n" +
                            "systemMemorySize - {5}",
                            SystemInfo.deviceName,
                            SystemInfo.deviceUniqueIdentifier,
                            SystemInfo.deviceModel,
                            SystemInfo.deviceType,
                            SystemInfo.operatingSystem,
                            SystemInfo.systemMemorySize);

        StringBuilder logHistoriesStringBuilder = new StringBuilder();
        logHistoriesStringBuilder.AppendLine(systemStatus);
        // The newest entry, the one that triggered the send, is written first under an ERROR
        // heading, and the full history follows oldest first, so that entry appears twice. The
        // list is never empty here because logMessageReceived adds the entry before calling
        // SendEmail.
        logHistoriesStringBuilder.AppendFormat("<<<ERROR>>>\n{0}\n\n\n", m_logHistories[m_logHistories.Count - 1]);
        for (int i = 0; i < m_logHistories.Count; i++)
        {
            logHistoriesStringBuilder.AppendLine(m_logHistories[i]);
            logHistoriesStringBuilder.AppendLine();
        }

        return logHistoriesStringBuilder.ToString();
    }

    private void setNotificationText(string text)
    {
    }

    private IEnumerator clearNotificationTextAfter3Seconds()
    {
        yield return new WaitForSeconds(3f);
    }
}
