using System;

namespace BrivaTia {
	
	/// <summary>
	/// One instance of an opened loudspeaker library in a Workspace: its id (1 to 10000, unique in
	/// the workspace) and the presenter that holds its array configuration.
	/// </summary>
	public class LoudspeakerChannel {
		
		private int id;
		private ChannelPresenter presenter = new ChannelPresenter();
		
		public LoudspeakerChannel() {
		}
		
		public int Id {
			get {
				return id;
			}
			
			set {
				id = value;
			}
		}
		
		public ChannelPresenter Presenter {
			get {
				return presenter;
			}
		}
	}
}
