/*
 * Each callback carries a completable id and reports a result code plus a typed payload to the
 * matching SolveriaCommon method, then marks itself completed. Subclasses override the int-only
 * Completed to send empty payloads, so the finalizer, which reports code -9 for any callback never
 * completed, sends the payload shape of the actual subclass.
 */
using Newtonsoft.Json.Linq;

namespace MelroBex {
	public class IntCompletedCallback {
		protected readonly int iCompletableId;
		public bool IsCompleted { get; protected set; }

		public IntCompletedCallback(int aCompletableId) {
			this.iCompletableId = aCompletableId;
			this.IsCompleted    = false;
		}

		/// <summary>
		/// Runs on collection; the virtual call reaches the subclass override, so a
		/// JsonCompletedCallback reports "{}" with -9.
		/// </summary>
		~IntCompletedCallback() {
			if(!this.IsCompleted) { this.Completed(-9); }
		}

		public virtual void Completed(int aCode) {
			SolveriaCommon.CompleteCallback_Int(this.iCompletableId, aCode);
			this.IsCompleted = true;
		}
	}

	public class StringCompletedCallback : IntCompletedCallback {
		public StringCompletedCallback(int aCompletableId) : base(aCompletableId) { }

		public override void Completed(int aCode) { this.Completed("", aCode); }

		public void Completed(string aResult, int aCode = 0) {
			SolveriaCommon.CompleteCallback_String(this.iCompletableId, aCode, aResult);
			this.IsCompleted = true;
		}
	}

	public class JsonCompletedCallback : IntCompletedCallback {
		public JsonCompletedCallback(int aCompletableId) : base(aCompletableId) { }

		public override void Completed(int aCode) { this.Completed(new JObject(), aCode); }

		/// <summary>
		/// A null result is sent as "{}"; otherwise the object is serialized compactly without
		/// indentation.
		/// </summary>
		public void Completed(JObject aResult, int aCode = 0) {
			SolveriaCommon.CompleteCallback_String(this.iCompletableId, aCode,
			                                      aResult == null ? "{}" : aResult.ToString(Newtonsoft.Json.Formatting.None));
			this.IsCompleted = true;
		}
	}

	public class StringsCompletedCallback : IntCompletedCallback {
		public StringsCompletedCallback(int aCompletableId) : base(aCompletableId) { }

		public override void Completed(int aCode) { this.Completed("", "", aCode); }

		public void Completed(string aResult1, string aResult2, int aCode = 0) {
			SolveriaCommon.CompleteCallback_Strings(this.iCompletableId, aCode, aResult1, aResult2);
			this.IsCompleted = true;
		}
	}
}
