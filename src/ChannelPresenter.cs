using System;

namespace BrivaTia {
	
	/// <summary>
	/// Presenter of one LoudspeakerChannel: it owns the channel's array and tells listeners when
	/// the array changed and has to be drawn again.
	/// </summary>
	public class ChannelPresenter {
		
		private SpeakerArray3 speakerArray = new SpeakerArray3();
		
		public ChannelPresenter() {
		}
		
		public event Action RedrawRequested;
		
		public SpeakerArray3 SpeakerArray {
			get {
				return speakerArray;
			}
		}
		
		public void RaiseRedrawRequested() {
			Action handler = RedrawRequested;
			if (handler != null)
				handler();
		}
	}
}
