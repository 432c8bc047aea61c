using System;
using System.IO;
using Devart.Shell.Compare;
using Devart.Shell.Utils;

namespace Devart.FileCompare {
	/// <summary>
	/// Represents the compared file container
	/// </summary>
	public class ComparedFile : IEquatable<ComparedFile> {
		private bool isTempFile;
		private ComparedItemType type;
		private string file;
		private string title;
		private string langExt;
		private string originalFilePath;
		private DateTime originalFileDate;
		private string repositoryFilePath;
		private string revision;

		/// <summary>
		/// Initializes a new instance of the <see cref="Devart.FileCompare.ComparedFile"/> class.
		/// </summary>
		public ComparedFile()
			: this(String.Empty) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Devart.FileCompare.ComparedFile"/> class.
		/// </summary>
		/// <param name="file">The file name</param>
		public ComparedFile(string file)
			: this(file, String.Empty, String.Empty, ComparedItemType.File, false, String.Empty, String.Empty, String.Empty) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Devart.FileCompare.ComparedFile"/> class.
		/// </summary>
		/// <param name="file">The file name</param>
		/// <param name="title">The title of the file</param>
		/// <param name="languageExt">The extension of the file</param>
		/// <param name="type">The <see cref="Devart.Shell.Compare.ComparedItemType"/> type of the item</param>
		/// <param name="isTempFile"><see langword="true"/>, if the file is temporary; otherwise, <see langword="false"/></param>
		public ComparedFile(string file, string title, string languageExt, ComparedItemType type, bool isTempFile)
			: this(file, title, languageExt, type, isTempFile, String.Empty, String.Empty, String.Empty) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Devart.FileCompare.ComparedFile"/> class.
		/// </summary>
		/// <param name="file">The file name</param>
		/// <param name="title">The title of the file</param>
		/// <param name="languageExt">The extension of the file</param>
		/// <param name="type">The <see cref="Devart.Shell.Compare.ComparedItemType"/> type of the item</param>
		/// <param name="isTempFile"><see langword="true"/>, if the file is temporary; otherwise, <see langword="false"/></param>
		/// <param name="originalFilePath">The path of original file</param>
		/// <param name="repositoryFilePath">The path of file in repository</param>
		/// <param name="revision">The revision number of the file</param>
		public ComparedFile(string file, string title, string languageExt, ComparedItemType type, bool isTempFile, string originalFilePath, string repositoryFilePath, string revision) {
			this.file = file;
			this.title = title;
			this.langExt = languageExt;
			this.isTempFile = isTempFile;
			this.type = type;
			// The path and date are kept only when the file exists now; otherwise OriginalFilePath
			// stays null and OriginalFileDate stays at its default.
			if (System.IO.File.Exists(originalFilePath)) {
				SetOriginalFilePath(originalFilePath);
				SetOriginalFileDate(FileUtils.GetFileLastWriteTime(OriginalFilePath));
			}
			RepositoryFilePath = repositoryFilePath;
			Revision = revision;
		}

		/// <summary>
		/// Gets the instance of <see cref="Devart.FileCompare.ComparedFile"/> class wich is Empty.
		/// </summary>
		public static ComparedFile Empty {
			get { return new ComparedFile(); }
		}

		/// <summary>
		/// Gets or sets a filename
		/// </summary>
		public string File {
			get { return file; }
			set { file = value; }
		}

		/// <summary>
		/// Gets or sets the title
		/// </summary>
		public string Title {
			get { return title;}
			set { title = value; }
		}

		/// <summary>
		/// Gets or sets the language extension
		/// </summary>
		public string LanguageExt {
			get {
				// Filled lazily from the file extension in lower case, for example "Main.CS" gives
				// ".cs"; the result is cached, so a later change to File does not update it.
				if (String.IsNullOrEmpty(langExt))
					langExt = Path.GetExtension(file).ToLowerInvariant();
				return langExt;
			}
			set { langExt = value; }
		}

		/// <summary>
		/// Gets <see cref="Devart.Shell.Compare.ComparedItemType"/> value, which describes the type of compared file
		/// </summary>
		public ComparedItemType Type {
			get { return type; }
		}

		private void SetType(ComparedItemType value) {
			type = value;
		}

		/// <summary>
		/// Indicates whether the file is temporary
		/// </summary>
		public bool IsTempFile {
			get { return isTempFile; }
		}

		private void SetTempFile(bool value) {
			isTempFile = value;
		}

		/// <summary>
		/// Gets the original file path
		/// </summary>
		public string OriginalFilePath {
			get { return originalFilePath; }
		}

		private void SetOriginalFilePath(string value) {
			originalFilePath = value;
		}

		/// <summary>
		/// Gets the file date
		/// </summary>
		public DateTime OriginalFileDate {
			get { return originalFileDate; }
		}

		private void SetOriginalFileDate(DateTime value) {
			originalFileDate = value;
		}

		/// <summary>
		/// Gets or sets the path of file in repository
		/// </summary>
		public string RepositoryFilePath {
			get { return repositoryFilePath; }
			set { repositoryFilePath = value; }
		}

		/// <summary>
		/// Gets or sets the revision number
		/// </summary>
		public string Revision {
			get { return revision; }
			set { revision = value; }
		}

		/// <summary>
		/// Compares two files
		/// </summary>
		/// <param name="first">The first <see cref="Devart.FileCompare.ComparedFile"/> instance</param>
		/// <param name="second">The second <see cref="Devart.FileCompare.ComparedFile"/> instance</param>
		/// <returns><see langword="true"/>, if the files are equal; otherwise, <see langword="false"/></returns>
		public static bool operator ==(ComparedFile first, ComparedFile second) {
			if (ReferenceEquals(first, null))
				return ReferenceEquals(second, null);
			return first.Equals(second);
		}

		/// <summary>
		/// Compares two files
		/// </summary>
		/// <param name="first">The first <see cref="Devart.FileCompare.ComparedFile"/> instance</param>
		/// <param name="second">The second <see cref="Devart.FileCompare.ComparedFile"/> instance</param>
		/// <returns><see langword="false"/>, if the files are equal; otherwise, <see langword="true"/></returns>
		public static bool operator !=(ComparedFile first, ComparedFile second) {
			return !(first == second);
		}

		/// <summary>
		/// Sets the instance of this class as Empty.
		/// </summary>
		public void SetAsEmpty() {
			File = String.Empty;
			Title = String.Empty;
			// Clearing the field lets the next read derive it again from the empty file name.
			LanguageExt = String.Empty;
			SetTempFile(false);
			SetType(ComparedItemType.File);
		}

		/// <summary>
		/// Compares the instance of this class with the specified object.
		/// </summary>
		/// <param name="obj">The specified object</param>
		/// <returns><see langword="true"/>, if the specified object is equal to the current instance; otherwise, <see langword="false"/></returns>
		public override bool Equals(object obj) {
			return Equals(obj as ComparedFile);
		}

		/// <summary>
		/// Serves as a hash function for a particular type
		/// </summary>
		/// <returns>A hash code for the current instance</returns>
		public override int GetHashCode() {
			// Uses LanguageExt, not the raw field, and assumes none of the three strings is null;
			// a null value throws.
			return file.GetHashCode() ^ title.GetHashCode() ^ LanguageExt.GetHashCode();
		}

		/// <summary>
		/// Compares the instance of this class with the specified object.
		/// </summary>
		/// <param name="other">The specified object</param>
		/// <returns><see langword="true"/>, if the specified object is equal to the current instance; otherwise, <see langword="false"/></returns>
		public bool Equals(ComparedFile other) {
			// OriginalFilePath, repository path, revision and Type are not compared, so files that
			// differ only in these are equal.
			return other != null &&
				file == other.file &&
				title == other.title &&
				LanguageExt == other.LanguageExt &&
				isTempFile == other.isTempFile;
		}
	}
}
