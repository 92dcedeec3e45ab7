/*
 * Holds a success flag, a message and optional payload data for a database call. setMessage and OK
 * append text ending in ";". SetErrorInfo instead joins parts with commas, clears the text when
 * the success state flips and skips text already present. Subclasses add a DataSet or a model
 * object.
 */
using System.Data;
using System;
using GarriFen.Core;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace GarriFen.Comm
{
	//数据库访问成功与否 与返回消息描述类
	public class DBResult
	{
		private bool success = false;
		private string message = string.Empty;
		private string message2 = string.Empty;

		public DBResult()
		{
			this.success = false;
			this.message = "";
			this.Data = null;
		}

		//带返回数据的构造函数
		public DBResult(bool _success, string _message, object _data)
		{
			this.success = _success;
			this.message = _message;
			this.Data = _data;
		}

		//不带返回数据的构造函数
		public DBResult(bool _success, string _message)
		{
			this.success = _success;
			// Data keeps its default of null here.
			this.message = _message;
		}

		//返回操作是否成功标志
		public bool Success
		{
			get { return this.success; }
			set { this.success = value; }
		}

		//返回消息描述
		public string Message
		{
			get { return this.message; }
			set { this.message = value; }
		}

		//返回结果
		public object Data
		{
			get;
			set;
		}

		//返回附加消息描述
		public string Message2
		{
			get { return this.message2; }
			set { this.message2 = value; }
		}

		//设置消息信息
        public void setMessage(bool _success, string _message)
        {
            this.success = _success;
            // Appends rather than replaces, for example "" then "saved" gives "saved;", and a
            // further "done" gives "saved;done;".
            this.message = this.message + _message + ";";
        }

		//操作成功
		public void OK()
		{
            OK("");
		}

        //操作成功
        public void OK(string _message)
        {
            this.success = true;
            this.message = this.message + _message + ";";
        }

		public void SetErrorInfo(string message, bool success = false, object data = null)
		{
			// A change between success and failure drops earlier messages, so only messages of the
			// current state build up.
			if (this.Success != success) this.Message = "";
			this.Success = success;
			// This is a substring test, so an empty message always counts as found and returns
			// early, leaving Data unchanged.
			if (this.Message.IndexOf(message) >= 0) return;
			// The comma only goes between two non-blank parts, for example "a" then "b" gives
			// "a,b".
			if (!string.IsNullOrWhiteSpace(this.Message) && !string.IsNullOrWhiteSpace(message)) this.Message += ",";
			this.Message += message;
			this.Data = data;
		}

	}

	public class DBDataSetResult : DBResult
	{
		/// <summary>数据集</summary>
		public DataSet DataSet { get; set; }
	}

	public class DBModelObjectResult : DBResult
	{
		/// <summary>模型数据</summary>
		public ModelObjectBase ModelObject { get; set; }
	}
}
