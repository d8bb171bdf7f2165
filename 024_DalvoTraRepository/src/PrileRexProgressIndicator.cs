/*
 * Installs itself as the repository's current progress indicator while active and restores the
 * indicator it replaced when deactivated or disposed. Indicators disposed in reverse order
 * therefore nest like a stack. The shorter constructor activates at once. Activation records the
 * replaced indicator and passes the stored value through SetProgressValue, so overrides receive
 * the initial value.
 */
using System;

namespace DalvoTra.Repository {
	public class PrileRexProgressIndicator : IDisposable {
		private PrileRexProgressIndicator m_PrevProgressIndicator = null;
		private CxRepository m_Repository;
		private bool m_Active;
		private string m_ProcessName;
		private object m_Value;

		public PrileRexProgressIndicator(CxRepository rep, string name, object initialValue) :
			this(rep, name, initialValue, true) {
		}

		public PrileRexProgressIndicator(CxRepository rep, string name, object initialValue, bool isActive) {
			m_Repository = rep;
			m_ProcessName = name;
			m_Value = initialValue;
			IsActive = isActive;
		}

		public bool IsActive {
			get {
				return m_Active;
			}
			set {
				// Setting the same state does nothing, so a second activation does not overwrite
				// the saved previous indicator with this one.
				if (value == m_Active) {  
					return;
				}
				if (value) {
					Activate();
				}
				else {
					DeActivate();
				}
			}
		}

		protected virtual void Activate() {
			m_PrevProgressIndicator = m_Repository.ProgressIndicator;
			m_Repository.ProgressIndicator = this;
			SetProgressValue(m_Value);
			m_Active = true;
		}

		protected virtual void DeActivate() {
			// The previous indicator is restored only while this one is still current. If a newer
			// indicator has taken over, the repository is left alone.
			if (m_Repository.ProgressIndicator == this) {
				m_Repository.ProgressIndicator = m_PrevProgressIndicator;
			}
			m_Active = false;
		}

		public virtual string ProcessName {
			get {
				return m_ProcessName;
			}
			set {
				m_ProcessName = value;
			}
		}

		public virtual object GetProgressValue() {
			return m_Value;
		}
		
		public virtual void SetProgressValue(object val) {
			m_Value = val;
		}

		public virtual void SetProgressValue(string val) {
			SetProgressValue((object) val);
		}
		
		public virtual void SetProgressValue(double val) {
			SetProgressValue((object) val);
		}

		public virtual void Dispose() {
			DeActivate();
		}
	}
}
