/*
 * Declares two item collections, one of JobConfig and one of Container, each with a Copy that
 * fills a new empty collection through the inherited CopyTo.
 */
using System;

namespace BrivaTia {
	
	public class LoDescriptor : ItemCollection<JobConfig> {
		
		public LoDescriptor Copy() {
			LoDescriptor copy = new LoDescriptor();
			this.CopyTo(copy);
			return copy;
		}
		
		public LoDescriptor() {
		}
	}
	
	public class NoDescriptor : ItemCollection<Container> {
		
		public NoDescriptor Copy() {
			NoDescriptor copy = new NoDescriptor();
			this.CopyTo(copy);
			return copy;
		}
		
		public NoDescriptor() {
		}
	}
}
