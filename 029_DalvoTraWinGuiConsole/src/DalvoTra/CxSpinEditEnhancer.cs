/* CxSpinEditEnhancer.cs:  addresses the DevExpress SpinEdit issue by delaying the value change events */

using System;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraEditors;

using DalvoTra.Utils;
using DalvoTra.WinUtils;

namespace DalvoTra
{
	namespace WinGuiConsole
	{
		/*	When SpinEdit is used instead of TrackBar, the value changes rapidly when user holds down the arrow button.
		 *	The only way to stop it - is to click again, which causes an unwanted change.
		 *	CxSpinEditEnhancer fix this problem by delaying the action at a specified period.
		 */
		public class CxSpinEditEnhancer : IDisposable
		{
			/*	Instantiates a CxSpinEditEnhancer instance */
			public CxSpinEditEnhancer(SpinEdit spinEdit) : this(spinEdit, DEFAULT_DELAY)
			{
			}

			/*	Instantiates a CxSpinEditEnhancer instance with a specified delay */
			public CxSpinEditEnhancer(SpinEdit spinEdit, int delay)
			{
				m_SpinEdit = spinEdit;
				m_Delay = delay;

				m_Timer = new Timer();
				if (delay > 0)
					m_Timer.Interval = delay;
				m_Timer.Tick += new EventHandler(TimeTickHandler);

				// EventHandler is rebuilt from a target object and a raw method pointer, because
				// the handler on the form is found by name through reflection rather than bound at
				// compile time.
				ConstructorInfo eventHandlerConstructor = (typeof(EventHandler)).GetConstructor(new Type[] {typeof(object), typeof(IntPtr)});

				// A UserControl parent takes precedence over a Form parent when looking up the
				// handler.
				Control parentForm = CxWinUtils.FindTypedParent(spinEdit, typeof(Form));
				Control parentUserControl = CxWinUtils.FindTypedParent(spinEdit, typeof(UserControl));
				Control parent = parentUserControl != null ? parentUserControl : parentForm;

				// The handler is expected to be named "<control name>_ValueChanged" with
				// (SpinEdit, EventArgs) parameters, which is the designer's naming pattern.
				MethodInfo originalEventHandlerMethod = CxUtils.FindObjectMethod(parent, spinEdit.Name + "_ValueChanged", new Type[] {typeof(SpinEdit), typeof(EventArgs)});
				m_OriginalEventHandler = (EventHandler)eventHandlerConstructor.Invoke(new Object[] {parent, originalEventHandlerMethod.MethodHandle.GetFunctionPointer()});

				// The original handler is detached so that only the delayed handler sees each
				// tick; Dispose puts it back.
				m_SpinEdit.ValueChanged -= m_OriginalEventHandler;
				m_SpinEdit.ValueChanged += new EventHandler(ValueChangedHandler);
			}

			/*	Clean-up the object and release the resources */
			public void Dispose()
			{
				if (m_Timer != null)
				{
					m_Timer.Dispose();
					m_Timer = null;
				}

				if (m_OriginalEventHandler != null)
				{
					m_SpinEdit.ValueChanged -= new EventHandler(ValueChangedHandler);
					m_SpinEdit.ValueChanged += m_OriginalEventHandler;
				}
			}

			/*	Triggers original ValueChanged event */
			protected void ChangeValue()
			{
				if (m_Sender != null)
				{
					DisableInternalTimer();
					// The internal timer is disabled both before and after the call, so a repeat
					// started while the handler runs does not keep stepping the value.
					m_OriginalEventHandler(m_Sender, m_EventArgs);
					DisableInternalTimer();
					m_Sender = null;
				}
			}

			/*
				Executed instead of SpinEdit ValueChanged event,
				saves passed parameters and stops the timer execution for the prior period.
			*/
			protected void ValueChangedHandler(object sender, EventArgs e)
			{
				// An interval of zero means no delay: the change is passed on straight away.
				if (m_Delay <= 0)
				{
					m_Timer.Stop();
					m_OriginalEventHandler(sender, e);
				}
				else
				{
					// Restarting the timer on each change means the handler fires only after a
					// pause of one interval; with the 250 ms default, ticks less than 250 ms apart
					// are merged into one call using the last sender and args.
					m_Timer.Stop();
					m_Sender = sender;
					m_EventArgs = e;
					m_Timer.Start();
				}
			}

			/*	Timer event handler, invokes ChangeValue method. */
			protected void TimeTickHandler(object sender, EventArgs e)
			{
				m_Timer.Stop();
				ChangeValue();
			}

			/*	Disables the essential timer which has been initiated by SpinEdit itself and causes the events firing.
			 *	This timer is under the hood of DevExpress BaseEdit class.  As we cannot controll
			 *	the interval rate, we just disable the timer completely.
			 */
			protected void DisableInternalTimer()
			{
				Timer t = CxWinUtils.GetTimer(m_SpinEdit);
				// The interval is set to int.MaxValue instead of stopping the timer, so the repeat
				// is pushed out to about 24.8 days instead of ending.
				t.Interval = int.MaxValue;
			}

			public static int DEFAULT_DELAY = 250;	// default delay to trigger the event

			protected SpinEdit m_SpinEdit = null;		// SpinEdit we are "enhancing"
			protected int m_Delay = DEFAULT_DELAY;		// delay for the timer allowing the change
			protected Timer m_Timer = null;				// timer to control the change rate
			protected object m_Sender = null;			// saving the original event sender
			protected EventArgs m_EventArgs = null;		// saving the original EventArgs object
			protected EventHandler m_OriginalEventHandler = null;	// original value changed event handler
		}
	}
}
