/*
 * Carries the context for creating a repository object: repository, application, parent, class
 * descriptor and options. The application constructor takes Repository from the application. The
 * other constructor leaves Application and Parent null.
 */
namespace DalvoTra.Repository {
	public class CxRepositoryObjectDesc {
		public CxRepository Repository;
		public CxRepositoryApplication Application;
		public CxRepositoryObject Parent;
		public CxClassDesc ClassDesc;
		public NxRepositoryObjectDescOptions Options;

		public CxRepositoryObjectDesc(CxRepositoryApplication application, CxRepositoryObject parent,
			CxClassDesc classDesc) {
			Application = application;
			Repository = application.Repository;
			Parent = parent;
			ClassDesc = classDesc;
		}

		public CxRepositoryObjectDesc(CxRepository repository, CxClassDesc classDesc) {
			Repository = repository;
			ClassDesc = classDesc;
		}
	}
}
