/*
 * Holds settings in private fields reached only through paired get and set methods: the COM value,
 * email, phone and SMS values, mail server details, a license string, Skey and a few integer
 * switches. The setters store values exactly as given, and the getters return them unchanged.
 * Nothing here validates, parses or saves them.
 */
using System;

namespace Belsavia
{
    /// <summary>
    /// Nothing is static, so callers see one set of values only if they share a single Config
    /// instance.
    /// </summary>
    class Config
    {
        /// <summary>
        /// String fields stay null until their setter runs, so the getters can return null on a
        /// fresh instance.
        /// </summary>
        private String COM;
        private String Email;
        private String Phone;
        private String SmsInfo;
        /// <summary>
        /// Int32 fields default to 0 and accept any value, including negatives; nothing here limits
        /// Port to a valid port range.
        /// </summary>
        private Int32 SmsSend;
        private String License;
        private String EmailHost;
        private String EmailUser;
        private String EmailPass;
        private String EmailType;
        private Int32 Port;
        private Int32 Post;
        private Int32 isMail;
        private String Skey;

        /// <summary>
        /// Every setter overwrites the previous value, even with null or an empty string.
        /// </summary>
        public void setCOM(String COM)
        {
            this.COM = COM;
        }

        public String getCOM()
        {
            return this.COM;
        }

        public void setEmail(String Email)
        {
            this.Email = Email;
        }

        public String getEmail()
        {
            return this.Email;
        }

        public void setPhone(String Phone)
        {
            this.Phone = Phone;
        }

        public String getPhone()
        {
            return this.Phone;
        }

        public void setSmsInfo(String SmsInfo)
        {
            this.SmsInfo = SmsInfo;
        }

        public String getSmsInfo()
        {
            return this.SmsInfo;
        }

        public void setSmsSend(Int32 SmsSend)
        {
            this.SmsSend = SmsSend;
        }

        public Int32 getSmsSend()
        {
            return this.SmsSend;
        }

        public void setLicense(String License)
        {
            this.License = License;
        }

        public String getLicense()
        {
            return this.License;
        }

        public void setEmailHost(String EmailHost)
        {
            this.EmailHost = EmailHost;
        }

        public String getEmailHost()
        {
            return this.EmailHost;
        }

        public void setEmailUser(String EmailUser)
        {
            this.EmailUser = EmailUser;
        }

        public String getEmailUser()
        {
            return this.EmailUser;
        }

        public void setEmailPass(String EmailPass)
        {
            this.EmailPass = EmailPass;
        }

        public String getEmailPass()
        {
            return this.EmailPass;
        }

        public void setEmailType(String EmailType)
        {
            this.EmailType = EmailType;
        }

        public String getEmailType()
        {
            return this.EmailType;
        }

        public void setPort(Int32 Port)
        {
            this.Port = Port;
        }

        public Int32 getPort()
        {
            return this.Port;
        }

        public void setPost(Int32 Post)
        {
            this.Post = Post;
        }

        public Int32 getPost()
        {
            return this.Post;
        }

        /// <summary>
        /// isMail is an Int32 rather than a bool, so callers compare it to a number themselves;
        /// nothing here restricts it to 0 or 1.
        /// </summary>
        public void setisMail(Int32 isMail)
        {
            this.isMail = isMail;
        }

        public Int32 getisMail()
        {
            return this.isMail;
        }

        public void setSkey(String Skey)
        {
            this.Skey = Skey;
        }

        public String getSkey()
        {
            return this.Skey;
        }
      
    }
}
