/*
 * Runs a once-a-day quiz as a persistent singleton. OnQuizDataLoaded fills questions from JSON,
 * while Load and GetSaveData keep the last answer time, the current question index and a
 * comma-separated list of seen indexes. doShowQuestion tells whether a new calendar day has begun
 * since the stored time, and submitChoice counts correct answers to the current question.
 * setTimestamp stores the answer time and a streak flag that doubles getCrystalsEarned, and
 * updateQuestionsArray moves to an unseen question. Most queries log a warning and return a
 * default until the question data has loaded.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using LitJson;
using UnityEngine;


public class QuizFacade : PersistentBehaviour
{
    private const string    ANSWER_KEY = "QuizScreen/Question{0}Answer";
    /// <summary>
    /// These are the keys of the one-entry objects in the save array; Load reads the timestamp at
    /// index 0, the question at 1 and the seen list at 2.
    /// </summary>
    private const string    QUESTION_KEY = "questionId";
	private const string    SEEN_QUESTIONS_KEY = "seenQuestions";
    private const string    TIMESTAMP_KEY = "timestamp";

   
    /// <summary>
    /// Names both the save slot and the array of questions inside the loaded quiz data.
    /// </summary>
    private const  string SAVE_KEY = "quiz";

    /// <summary>
    /// Static, and refreshed from questions.Count in Awake, init and Load.
    /// </summary>
    private static int NUM_QUESTIONS; 
	private static int TOTAL_QUESTIONS = 5;
	
    /// <summary>
    /// Holds DateTime ticks as a decimal string; "0" or unparsable text reads as the earliest
    /// DateTime, so a question is due.
    /// </summary>
    private string timestamp;
    private string seenQuestions;
    /// <summary>
    /// Counts correct submitChoice calls; it is cleared by init, reset and advance24Hours and is
    /// not saved.
    /// </summary>
    private int correctlyAnswered;
    /// <summary>
    /// Index into questions, saved as text; init draws a random index only when this is -1.
    /// </summary>
    private int questionNumber;
    private bool isConsecutive;
	public bool hasComeback;
	
    private bool dataLoaded;
	
	// Singleton implementation
    private static QuizFacade _instance;
    public static QuizFacade Instance
    {
      get {
          if (_instance == null)
        	{
	            GameObject go = new GameObject("QuizFacade");
	            DontDestroyOnLoad(go);
	            _instance = go.AddComponent<QuizFacade>();
                Facades<QuizFacade>.Register(_instance);
        	}
        	return _instance;
      } // get
    } // Instance
    
    // List of the quiestions from the data.json
    public List<QuestionVO> questions = new List<QuestionVO>();

    // Properties
	public bool IsConsecutive { get { return isConsecutive; } }
    public bool _pLoaded { get { return dataLoaded; } } 

    void Awake() 
    {
        // The first instance survives scene loads and registers itself; any other copy destroys
        // itself.
        if (_instance == null)
        {
	        DontDestroyOnLoad(gameObject);
            Facades<QuizFacade>.Register(this);
		    _instance = this;
        }
        else if (_instance != this)
        {
            Debug.LogError("QuizFacade: Another instance of the Quiz Facade already exists. Self destructing...");
            Destroy(gameObject);
            return;
        } // else
        Debug.Log("QuizFacade: Initialise");
        // Load returns at once on null; questions is filled by OnQuizDataLoaded.
        Load(null); // try to find any stored data
        NUM_QUESTIONS = questions.Count;
        if (NUM_QUESTIONS > 0)
        {
            init();
        }
        
    } // Awake

    private void init()
    {
        NUM_QUESTIONS = questions.Count;
        correctlyAnswered = 0;
        // Reads the first question, so init needs at least one; Awake and Load check the count
        // before calling it.
        string correctAnswer = questions[0].answer;
        if (questionNumber == -1)
        {
            // Random.Range with ints excludes the upper bound, giving 0 to NUM_QUESTIONS - 1.
            questionNumber = UnityEngine.Random.Range(0, NUM_QUESTIONS);    
        }
    }
    
    
    public void reset()
    {
        questionNumber = UnityEngine.Random.Range(0, NUM_QUESTIONS);
        hasComeback = false;
		// "0" ticks is the earliest DateTime, so once data is loaded the next doShowQuestion
		// returns true.
		timestamp = "0";
		seenQuestions = string.Empty;
		correctlyAnswered = 0;
	}
	
	public void advance24Hours()
	{
		if(!_pLoaded)
		{
			Debug.LogWarning("QuizFacade.advance24Hours : data not yet loaded");
			return;
		}
		
		TimeSpan oneDay = new TimeSpan(24, 0, 0);
		// Stores the last question time plus one day. Example: a last answer at 10:00 on day 40
		// makes the stored time 10:00 on day 41.
		timestamp = lastQuestion().Add(oneDay).Ticks.ToString();
		correctlyAnswered = 0;
	} // advance24Hours
	
	private DateTime lastQuestion()
	{
		if(!_pLoaded)
		{
			Debug.LogWarning("QuizFacade.lastQuestion : data not yet loaded");
			return DateTime.MinValue;
		}
		
		long lastQuestionTimestamp = 0;
		// TryParse leaves 0 on failure, which becomes the earliest DateTime.
		long.TryParse(timestamp, NumberStyles.Integer, CultureInfo.InvariantCulture, out lastQuestionTimestamp);
		DateTime lastQuestionDateTime = new DateTime(lastQuestionTimestamp);
		
		return lastQuestionDateTime;
	} // lastQuestion
  
	public bool doShowQuestion()
	{
		if(!_pLoaded)
		{
			Debug.LogWarning("QuizFacade.doShowQuestion : data not yet loaded");
			return false;
		}
		
		DateTime lastQuestionDateTime = lastQuestion();
		DateTime currentDateTime = DateTime.Now;
		// Compares calendar days in local time, not elapsed hours. A last answer at 23:50 on day
		// 40 with now at 00:10 on day 41 of the same year gives true; any time still on day 40
		// gives false.
		bool showQustion = (currentDateTime.Year > lastQuestionDateTime.Year || currentDateTime.DayOfYear > lastQuestionDateTime.DayOfYear);
		
		return showQustion;
	} // doShowQuestion
  
    public int getQuestionNumber()
    {
		if(!_pLoaded)
		{
			Debug.LogWarning("QuizFacade.getQuestionNumber : data not yet loaded");
			return -1;
		}
        return questionNumber;
    } // getQuestionNumber
  
    public int getCorrectAnswer()
    {
		if(!_pLoaded)
		{
			Debug.LogWarning("QuizFacade.getCorrectAnswer : data not yet loaded");
			return -1;
		}
        string answerText = questions[questionNumber].answer;
        int answer = 0;
        // Answer text that is not a number yields 0.
        int.TryParse(answerText, NumberStyles.Integer, CultureInfo.InvariantCulture, out answer);
        return answer;
    } // getCorrectAnswer
    
    public int getResult()
    {
		if(!_pLoaded)
		{
			Debug.LogWarning("QuizFacade.getResult : data not yet loaded");
			return -1;
		}
        return correctlyAnswered;
    } // getResult
  
    public int getTotalQuestions()
    {
		if(!_pLoaded)
		{
			Debug.LogWarning("QuizFacade.getTotalQuestions : data not yet loaded");
			return 0;
		}
        return TOTAL_QUESTIONS;
    } // getTotalQuestions

	public int getCrystalsEarned(int total)
	{
		// A streak doubles the reward: a total of 3 gives 6 crystals.
		if(isConsecutive)
		{
			return total * 2;
		}

		return total * 1;
	}
  
    public bool submitChoice(int choice)
    {
		if(!_pLoaded)
		{
			Debug.LogWarning("QuizFacade.submitChoice : data not yet loaded");
			return false;
		}
        int ansNum = getCorrectAnswer();
        bool isCorrect = (ansNum == choice); 
        if(isCorrect)
        {
			correctlyAnswered++;
        }
        return isCorrect;
    } // submitChoice
  
    public void setTimestamp()
    {
		// Reads the old timestamp before overwriting it. isConsecutive is true only when now falls
		// on the calendar day after the last answer: a last answer at 20:00 on day 40 with now any
		// time on day 41 gives true, while day 40 or day 42 gives false. Before loading,
		// lastQuestion gives the earliest DateTime, so the flag is false.
		TimeSpan oneDay = new TimeSpan(24, 0, 0);
		DateTime lastQuestionTimeStamp = lastQuestion();
		DateTime nextQuestion = lastQuestionTimeStamp.Add(oneDay);
		DateTime now = DateTime.Now;
		
		if(nextQuestion.Day == now.Day && 
		   nextQuestion.Month == now.Month &&
		   nextQuestion.Year == now.Year)
		{
			isConsecutive = true;
		}
		else
		{
			isConsecutive = false;
		}
		
      timestamp = DateTime.Now.Ticks.ToString();
    } // setTimestamp

    public void updateQuestionsArray()
    {
		if(!_pLoaded)
		{
			Debug.LogWarning("QuizFacade.doShowQuestion : data not yet loaded");
			return;
		}
		
        string[] splitSeenQuestions = new string[0];
        if (!string.IsNullOrEmpty(seenQuestions))
        {
            splitSeenQuestions = seenQuestions.Split(',');
        }
        int[]   seenQuestionsIndeces = new int[0];
        // The current question is added to the seen list unless that would cover every question;
        // then the list restarts with only the current one. Example with 4 questions, seen "0,2"
        // and current 1: 3 < 4, so seen becomes "0,2,1" and only 3 stays pickable. On the next
        // call 3 + 1 is not below 4, so seen restarts as "3" and 0, 1 and 2 are pickable.
        if ((splitSeenQuestions.Length + 1) < NUM_QUESTIONS)
        {
            seenQuestionsIndeces = new int[splitSeenQuestions.Length + 1];
            for (int i = 0; i < splitSeenQuestions.Length; i++)
            {
                seenQuestionsIndeces[i] = 0;    
                // Unparsable entries become 0.
                int.TryParse(splitSeenQuestions[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out seenQuestionsIndeces[i]);
            } // for i
            seenQuestionsIndeces[seenQuestionsIndeces.Length - 1] = questionNumber;
            if (splitSeenQuestions.Length == 0 || (splitSeenQuestions.Length == 1 && string.IsNullOrEmpty(splitSeenQuestions[0])))
            {
                seenQuestions = questionNumber.ToString();
            }
            else
            {
                seenQuestions += "," + questionNumber.ToString();
            }
        } // if
        else
        {
            seenQuestionsIndeces = new int[] { questionNumber };
            seenQuestions = questionNumber.ToString();
        } // else   

        BetterList<int> pickableQuestions = new BetterList<int>();
        for (int i = 0; i < NUM_QUESTIONS; i++)
        {
            bool pickable = true;
            for (int j = 0; j < seenQuestionsIndeces.Length; j++)
            {
                if (i == seenQuestionsIndeces[j])
                {
                    pickable = false;
                    break;
                }
            }
            if (pickable)
            {
                pickableQuestions.Add(i);   
            }
        } // for i
        // This branch is reached with a single question, because the current index then fills the
        // whole seen list; the index is drawn again at random.
        if (pickableQuestions.Count < 1)
        {
            Debug.LogWarning("QuizFacade: There are no valid questions to move on to. This should never happen! Resetting...");
            questionNumber = UnityEngine.Random.Range(0, NUM_QUESTIONS); 
            seenQuestions = questionNumber.ToString(); 
        } 
        else
        {
            questionNumber = pickableQuestions[UnityEngine.Random.Range(0, pickableQuestions.Count)];
        } // else
    } // updateQuestionsArray
    
    /// Called when the data.json is loaded
    public void OnQuizDataLoaded(JsonData data)
    {
        if (data == null)
        {
            Debug.LogError("QuizFacade: Quiz Data was null!");
            return;
        }
        
        // Each call appends, so the list grows if it is called again; the entries sit under the
        // "quiz" key.
        for (int i = 0; i < data[SAVE_KEY].Count; i++)
        {
            questions.Add(new QuestionVO(data[SAVE_KEY][i]));
        }

        dataLoaded = true;
        init();
    } // OnDataLoaded
    
    override public void Load(JsonData data)
    {
        if (data == null)
        {
            return;
        }
        if (data.GetJsonType() != JsonType.Array && data.Contains(persistenceKey))
        {
            data = data[persistenceKey]; // backwards-compatible with old save format
        }
        data.SetJsonType(JsonType.Array); // guard against missing "[ ]" if saved with old game version

        // The three values must be at array indexes 0, 1 and 2, the order GetSaveData writes them
        // in; int.Parse throws if the question index is not a number.
        timestamp = (string)data[0][TIMESTAMP_KEY];
        questionNumber = int.Parse((string)data[1][QUESTION_KEY]);
        seenQuestions = (string)data[2][SEEN_QUESTIONS_KEY];
        NUM_QUESTIONS = questions.Count;
        if (NUM_QUESTIONS > 0)
        {
            init();
        }
    } // Load

    override protected string GetSaveData()
    {
        JsonWriter writer = Extensions.BeginJson();
        // The array is written under persistenceKey, the wrapped form that Load unwraps above.
        writer.WritePropertyName(persistenceKey);
        writer.WriteArrayStart();
                writer.WriteObjectStart();
                writer.WriteValue(TIMESTAMP_KEY,        timestamp);
                writer.WriteObjectEnd();
                writer.WriteObjectStart();
                writer.WriteValue(QUESTION_KEY,         string.Empty + questionNumber);
                writer.WriteObjectEnd();
				writer.WriteObjectStart();
                writer.WriteValue(SEEN_QUESTIONS_KEY,   seenQuestions);
                writer.WriteObjectEnd();
        writer.WriteArrayEnd();
        string jsonString = Extensions.EndJson();
        if (jsonString != null)
        {
            jsonString = "\""+jsonString+"\"";
        }
        Debug.Log("QuizFacade: Saving Data [" + jsonString + "]");
        return jsonString;
    } // GetSaveData

    override public bool isGlobal
    {
        get {
        return false;
            }
    } // isGlobal

    override public string persistenceKey
    {
        get {
        return SAVE_KEY;
    }
    } // persistenceKey

} // QuizFacade
