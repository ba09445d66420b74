using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Tests
{
	/// <summary>
	///  A class to contain the progress of an asynchronous test
	/// </summary>
	[DataContract(Name = "TestProgress", Namespace = "http://data.example/saturn/common/tests")]
	public class TestProgress
	{
		#region Members

		/// <summary>
		/// The status is serialised through this field as text, while the Status property is
		/// ignored, so reading data back does not run the elapsed-time update.
		/// </summary>
		[DataMember]
		[JsonProperty("Status")]
		[JsonConverter(typeof(StringEnumConverter))]
		private TestStatus status;

		#endregion

		#region Constructors

		/// <summary>
		/// Private constructor - necessary for serialisation.
		/// </summary>
		[JsonConstructor]
		private TestProgress(TestDescriptor testDescriptor)
		{
			this.Data = new Collection<string>();
			this.TestDescriptor = testDescriptor;
			// Set through the property so the elapsed-time update runs; it does nothing here
			// because the status is not Running yet.
			Status = TestStatus.Created;
			// Every new instance gets a fresh id, including ones built during deserialisation
			// before stored values are applied.
			this.TokenId= Guid.NewGuid();
			this.ProgressPercentage = 0;
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets the unique id of the test
		/// </summary>
		[DataMember]
		public Guid TokenId
		{
			get;
			private set;
		}

		[DataMember]
		[JsonProperty(PropertyName = "Data")]
		public Collection<string> Data
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the amount of time that the test has taken to run so far
		/// </summary>
		[DataMember]
		public TimeSpan ElapsedTime
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets or sets any message associated with this instance.
		/// </summary>
		[DataMember]
		public string Message
		{
			get;
			set;
		}

		/// <summary>
		/// Gets / Sets the current status of the test
		/// </summary>
		[IgnoreDataMember]
		public TestStatus Status
		{
			get
			{
				return status;
			}
			set
			{
				// Elapsed time is taken before the status changes, so leaving Running freezes the
				// time measured up to that moment.
				UpdateElapsedTime();
				this.status = value;
			}
		}

		[DataMember]
		public int ProgressPercentage
		{
			get;
			set;
		}

		[DataMember]
		public TestDescriptor TestDescriptor
		{
			get;
			set;
		}

		/// <summary>
		/// Serialised so elapsed time keeps its start point after a round trip.
		/// </summary>
		[DataMember]
		private DateTime StartTime
		{
			get;
			set;
		}

		private static TestProgress noTestProgress;
		public static TestProgress NoTestprogress
		{
			get
			{
				// Created on first use without locking; concurrent first calls can each build
				// their own instance.
				if(noTestProgress == null)
				{
					// Empty token id and NotCreated status; status is set through the field so the
					// elapsed-time update does not run.
					noTestProgress = new TestProgress(null)
					{
						TokenId= Guid.Empty,
						Message = "No test running",
						status = TestStatus.NotCreated,
					};
				}
				return noTestProgress;
			}
		}

		#endregion

		#region Methods

		public static TestProgress Create(TestDescriptor testDescriptor)
		{
			return new TestProgress(testDescriptor);
		}

		/// <summary>
		/// Appends a single item to the additional data of the test
		/// </summary>
		/// <param name="data">The data item.</param>
		public void AppendData(string data)
		{
			Data.Add(data);
		}

		/// <summary>
		/// Appends several items to the additional data of the test
		/// </summary>
		/// <param name="data">The data items.</param>
		public void AppendData(IEnumerable<string> data)
		{
			CollectionHelpers.AddRange(Data, data);
		}

		/// <summary>
		/// Updates the state of this instance to indicate that the test is beginning
		/// </summary>
		public void Started()
		{ 
			// The start time must be set before the status becomes Running, or UpdateElapsedTime
			// would measure from the previous start.
			StartTime = DateTime.Now;
			Status = TestStatus.Running;
		}

		/// <summary>
		/// Updates the state of this instance to indicate that the test is paused
		/// </summary>
		public void Paused()
		{
			Status = TestStatus.Paused;
		}

		/// <summary>
		/// Updates the state of this instance to indicate that the test is resuming after a pause
		/// </summary>
		public void Resumed()
		{
			Status = TestStatus.Running;
		}

		/// <summary>
		/// Updates the state of this instance to indicate that the test has been cancelled
		/// </summary>
		public void Canceled()
		{
			Status = TestStatus.Canceled;
		}

		/// <summary>
		/// Updates the state of this instance to indicate that the test has failed with the specified message
		/// </summary>
		/// <param name="messsage">The message.</param>
		public void Failed(string messsage)
		{
			Failed(messsage, null);
		}

		/// <summary>
		/// Updates the state of this instance to indicate that the test has failed with the specified message and additional data
		/// </summary>
		/// <param name="messsage">The message.</param>
		/// <param name="data">The additional data.</param>
		public void Failed(string messsage, string[] data)
		{
			this.Message = messsage;
			if (data != null)
			{
				CollectionHelpers.AddRange(Data, data);
			}
			Status = TestStatus.Faulted;
		}

		/// <summary>
		/// Updates the state of this instance to indicate that the test has successfully completed
		/// </summary>
		public void Succeeded()
		{
			Succeeded(null);
		}

		/// <summary>
		/// Updates the state of this instance to indicate that the test has successfully completed and that the additional data is available.
		/// </summary>
		/// <param name="data">The additional data.</param>
		public void Succeeded(string[] data)
		{
			if (data != null)
			{
				CollectionHelpers.AddRange(Data, data);
			}

			// Only success forces the progress to 100; failure and cancel leave the last reported
			// value.
			ProgressPercentage = 100;
			Status = TestStatus.RanToCompletion;
		}

		/// <summary>
		/// Handles the end of the test (both for successful and faulted tests)
		/// </summary>
		public void Ended()
		{
			// Ended comes after RanToCompletion or Faulted and replaces it; the outcome is kept
			// only in Message and Data.
			Status = TestStatus.Ended;
		}


		/// <summary>
		/// Updates the elapsed time for the test.
		/// </summary>
		public void UpdateElapsedTime()
		{
			if (TestStatus.Running == Status)
			{
				ElapsedTime = DateTime.Now.Subtract(StartTime);
			}
		}

		/// <summary>
		/// testId value that IsThisTest accepts as a match for any test.
		/// </summary>
		public static readonly string Current = "current";
		public bool IsThisTest(string testId)
		{
			//first compare the guid
			if(string.Equals(TokenId.ToString(), testId, StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
			//else compare the test name
			else if(TestDescriptor == null ? false: string.Equals(TestDescriptor.Name, testId, StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
			//or asking for the current test or the empty guid
			else if(testId == Current || testId == Guid.Empty.ToString())
			{
				return true;
			}
			return false;
		}
		#endregion
	}
}
