/*
 * Fetches version information over HTTP and exposes it as a yieldable wait. The constructor sends
 * the GET at once. A coroutine yielding this object polls keepWaiting, which stays true while the
 * request runs. On the first poll after completion it parses the JSON body into the properties or
 * sets Error, then disposes the request so later polls return false at once. FoundNewVersion is
 * meaningful only after that.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;
using UnityEngine.Networking;
using Debug = UnityEngine.Debug;

namespace TORVAVIA
{
	/// <summary>
	/// バージョンに関する情報を取得するクラス
	/// </summary>
	public class VersionRequest : CustomYieldInstruction, IDisposable
	{
		/// <summary>
		/// ウェブリクエスト
		/// </summary>
		private UnityWebRequest webRequest;

		/// <summary>
		/// バージョン情報を取得する
		/// </summary>
		public VersionRequest()
		{
			string url = "http://version-info.example/mst/info_trial_c92.json";
			this.webRequest = UnityWebRequest.Get(url);
			this.webRequest.Send();
		}

		/// <summary>
		/// ビルドバージョンを取得する
		/// </summary>
		public int VersionCode {
			get; private set;
		}

		/// <summary>
		/// アプリのバージョンを取得する
		/// </summary>
		public string Version {
			get; private set;
		}

		/// <summary>
		/// メッセージを取得する
		/// </summary>
		public string Message {
			get; private set;
		}

		/// <summary>
		/// ショートメッセージを取得する
		/// </summary>
		public string ShortMessage {
			get; private set;
		}

		/// <summary>
		/// エラー有無を取得する
		/// </summary>
		public bool Error {
			get; private set;
		}

		/// <summary>
		/// 待ち継続かどうかを取得する
		/// </summary>
		public override bool keepWaiting {
			get {
				if (this.webRequest == null) {
					return false;
				}
				if (!this.webRequest.isDone) {
					return true;
				}
				if (this.webRequest.isError) {
					this.Error = true;
				} else {
					try {
						DownloadHandler handler = this.webRequest.downloadHandler;
						string json = handler.text;
						// A body that is not a JSON object fails the cast and lands in the catch,
						// which logs it and sets Error; properties assigned before an exception
						// keep their values.
						object obj = Json.Deserialize(json);
						Dictionary<string, object> dic = (Dictionary<string, object>)obj;
						this.VersionCode = dic.GetValue<int>("versionCode");
						this.Version = dic.GetValue<string>("version");
						this.Message = dic.GetValue<string>("message");
						this.ShortMessage = dic.GetValue<string>("shortMessage");
					} catch (Exception ex) {
						Debug.LogError(ex.Message);
						this.Error = true;
					}
				}
				this.Dispose();
				return false;
			}
		}

		/// <summary>
		/// 新しいバージョンがあるかどうかを取得する
		/// </summary>
		public bool FoundNewVersion {
			get {
				if (this.Error) {
					return false;
				}
				int currentVersionCode = 1;
				// Compares against a fixed build code of 1, so a versionCode of 2 returns true and
				// 1 returns false; with Error set the result is always false.
				return this.VersionCode > currentVersionCode;
			}
		}

		/// <summary>
		/// リソースを解放する
		/// </summary>
		public void Dispose()
		{
			if (this.webRequest != null) {
				this.webRequest.Dispose();
				this.webRequest = null;
			}
		}
	}
}
