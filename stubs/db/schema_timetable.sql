-- Database stand-in, schema part 2: the timetable and the result lists of each heat (track,
-- relay, vertical jump, horizontal jump, throw), with one PostgreSQL function for each stored
-- procedure that reads them (see stubs/SqlClient: a procedure @NAME parameter arrives as the
-- argument p_name). Every function reads its rows from these tables and filters them by each
-- parameter it is given. Loaded by start.sh after schema.sql and before the sample.sql data.
-- Event numbers KYOGINO 1..49 belong to this part.
--
-- KEKKAFLG (the result key of a round) is built from kyogi:
--   TAIKAINO-KYOGINO-ROUNDNO-SUBNO-KUMISU-SYUMOKUKUBUN-SUBSYUMOKUKUBUN-KIROKUKUBUN[-SUBKIROKUKUBUN]
-- (the ninth part only when SUBKIROKUKUBUN is not '0').

-- ---------------------------------------------------------------------------------------------
-- Tables
-- ---------------------------------------------------------------------------------------------

-- 日程 (HIDUKE yyyyMMdd, one row per day of the meet)
CREATE TABLE nittei (
    taikaino    integer NOT NULL,
    hiduke      text    NOT NULL,
    hiduke_disp text    NOT NULL,
    PRIMARY KEY (taikaino, hiduke)
);

-- 競技 (one row per event round).
--   SEIBETUNO '1' 男子 / '2' 女子; SYUMOKU '1' トラック / '2' フィールド / '3' 混成.
--   SYUMOKUKUBUN: '1' short race, '3' race with laps, '4' relay, '5'/'6'/'7' jump/jump/throw,
--   '8' combined-event discipline (points). SUBSYUMOKUKUBUN: the kind of the discipline itself
--   ('1' 100m, '3' 1500m/800m, '4' relay, '5' vertical jump, '6' horizontal jump, '7' throw).
--   KIROKUKUBUN '2': the all-time records are merged with other events (rekidai_gattai).
--   ROUNDNO '1' 予選 .. '6' 決勝. TUKAKIROKU 0.000 = no qualifying standard.
CREATE TABLE kyogi (
    taikaino         integer      NOT NULL,
    kyogino          integer      NOT NULL,
    roundno          integer      NOT NULL,
    subno            integer      NOT NULL,
    kyogimei         text         NOT NULL,
    roundmei         text         NOT NULL,
    seibetuno        text         NOT NULL,
    syumoku          text         NOT NULL,
    kumisu           integer      NOT NULL,
    syumokukubun     text         NOT NULL,
    subsyumokukubun  text         NOT NULL,
    kirokukubun      text         NOT NULL,
    subkirokukubun   text         NOT NULL DEFAULT '0',
    tukakiroku       numeric(8,3) NOT NULL DEFAULT 0,
    tukakiroku_disp  text         NOT NULL DEFAULT '',
    PRIMARY KEY (taikaino, kyogino, roundno, subno)
);

-- 組 (one row per heat: its timetable entry and its state).
--   State codes: KYOGIFLG '1' 確定 / '7' 審議中 / '6' finished; KINOUFLG '1' roll call being
--   entered / '2' results being entered (on the PC KHOST); ROLLCALLFLG '1' RC済 / '6' 未RC;
--   KUMIWAKEFLG '2' grouping done / '1' not grouped (RHOST: PC grouping it now).
--   The *_disp columns are the texts the timetable shows (RESULT, ROLLCALLFLG, KUMIWAKEFLG).
CREATE TABLE kumi (
    taikaino      integer NOT NULL,
    kyogino       integer NOT NULL,
    roundno       integer NOT NULL,
    subno         integer NOT NULL,
    kumino        integer NOT NULL,
    hiduke        text    NOT NULL,
    number        text    NOT NULL,
    kaisi         text    NOT NULL DEFAULT '',
    syosyu        text    NOT NULL DEFAULT '',
    basyo         text    NOT NULL DEFAULT '',
    tyakudori     text    NOT NULL DEFAULT '-',
    kyogiflg      text    NOT NULL DEFAULT '0',
    kinouflg      text    NOT NULL DEFAULT '0',
    rollcallflg   text    NOT NULL DEFAULT '6',
    khost         text    NOT NULL DEFAULT '',
    rhost         text    NOT NULL DEFAULT '',
    kumiwakeflg   text    NOT NULL DEFAULT '1',
    result_disp   text    NOT NULL DEFAULT '',
    rollcall_disp text    NOT NULL DEFAULT '',
    kumiwake_disp text    NOT NULL DEFAULT '',
    host          text    NOT NULL DEFAULT '',
    PRIMARY KEY (taikaino, kyogino, roundno, subno, kumino)
);

-- 組別結果 (one athlete or relay team per heat and lane; for field events LANE is the order of
-- trial). KYOGISYAFLG '0' athlete / '1' team. RCOMMENT: comment codes (COMMENTRYAKU),
-- comma-separated. PLUS: qualification mark, EXTEND3: points, EXTEND5: reaction time.
-- SEINEN: year of birth (4 digits or empty). KIROKU: the (best) mark. JYUNI NULL = no place.
CREATE TABLE kekka (
    taikaino    integer NOT NULL,
    kyogino     integer NOT NULL,
    roundno     integer NOT NULL,
    subno       integer NOT NULL,
    kumino      integer NOT NULL,
    lane        integer NOT NULL,
    kyogisyaflg text    NOT NULL DEFAULT '0',
    number      text    NOT NULL,
    kyogisyamei text    NOT NULL,
    syozokumei  text    NOT NULL DEFAULT '',
    seinen      text    NOT NULL DEFAULT '',
    gakunen     text    NOT NULL DEFAULT '',
    kiroku      text    NOT NULL DEFAULT '',
    jyuni       integer,
    rcomment    text    NOT NULL DEFAULT '',
    plus        text    NOT NULL DEFAULT '',
    extend3     text    NOT NULL DEFAULT '',
    extend5     text    NOT NULL DEFAULT '',
    PRIMARY KEY (taikaino, kyogino, roundno, subno, kumino, lane)
);

-- ラップ記録 (per heat; NUMBER: bib of the leader at that point, KIROKU like '1:05.3')
CREATE TABLE lap_kiroku (
    taikaino integer NOT NULL,
    kyogino  integer NOT NULL,
    roundno  integer NOT NULL,
    subno    integer NOT NULL,
    kumino   integer NOT NULL,
    lapno    integer NOT NULL,
    lapmei   text    NOT NULL,
    number   text    NOT NULL DEFAULT '',
    kiroku   text    NOT NULL DEFAULT '',
    PRIMARY KEY (taikaino, kyogino, roundno, subno, kumino, lapno)
);

-- リレーオーダー (members of the team in a heat and lane; SOUJUN: running order)
CREATE TABLE team_member (
    taikaino     integer NOT NULL,
    kyogino      integer NOT NULL,
    roundno      integer NOT NULL,
    subno        integer NOT NULL,
    kumino       integer NOT NULL,
    lane         integer NOT NULL,
    soujun       integer NOT NULL,
    kyogisyakana text    NOT NULL,
    kyogisyamei  text    NOT NULL,
    seibetu      text    NOT NULL DEFAULT '',
    gakunen      text    NOT NULL DEFAULT '',
    syozokumei   text    NOT NULL DEFAULT '',
    PRIMARY KEY (taikaino, kyogino, roundno, subno, kumino, lane, soujun)
);

-- 歴代記録合体 (an event round whose all-time records are shown together with those of the
-- events GATTAI_KYOGINO)
CREATE TABLE rekidai_gattai (
    taikaino       integer NOT NULL,
    kyogino        integer NOT NULL,
    roundno        integer NOT NULL,
    subno          integer NOT NULL,
    gattai_kyogino integer NOT NULL,
    PRIMARY KEY (taikaino, kyogino, roundno, subno, gattai_kyogino)
);

-- 試技の表示切替 (extra attempt views of a vertical jump besides the normal one, EXE2FLG '0';
-- e.g. '1' = 順位決定戦, the jump-off)
CREATE TABLE sigi_option (
    taikaino integer NOT NULL,
    kyogino  integer NOT NULL,
    roundno  integer NOT NULL,
    subno    integer NOT NULL,
    exe2flg  text    NOT NULL,
    exe2mei  text    NOT NULL,
    PRIMARY KEY (taikaino, kyogino, roundno, subno, exe2flg)
);

-- バーの高さ (vertical jump: the heights of a heat, in order SEQ, per view EXE2FLG)
CREATE TABLE sigi_height (
    taikaino integer NOT NULL,
    kyogino  integer NOT NULL,
    roundno  integer NOT NULL,
    subno    integer NOT NULL,
    kumino   integer NOT NULL,
    exe2flg  text    NOT NULL DEFAULT '0',
    seq      integer NOT NULL,
    sigival  text    NOT NULL,
    PRIMARY KEY (taikaino, kyogino, roundno, subno, kumino, exe2flg, seq)
);

-- 試技 (one attempt entry per athlete: vertical jump SEQ = sigi_height.seq and KIROKU the marks
-- at that height like '×○'; horizontal jump and throw SEQ = trial 1..6, EXE2FLG '0', KIROKU the
-- distance or '×')
CREATE TABLE sigi (
    taikaino integer NOT NULL,
    kyogino  integer NOT NULL,
    roundno  integer NOT NULL,
    subno    integer NOT NULL,
    kumino   integer NOT NULL,
    lane     integer NOT NULL,
    exe2flg  text    NOT NULL DEFAULT '0',
    seq      integer NOT NULL,
    kiroku   text    NOT NULL,
    PRIMARY KEY (taikaino, kyogino, roundno, subno, kumino, lane, exe2flg, seq)
);

-- ---------------------------------------------------------------------------------------------
-- Timetable (JsonTimeTable.GetData)
-- ---------------------------------------------------------------------------------------------

CREATE FUNCTION TimeTableCount(p_taikaino text)
RETURNS TABLE (HIDUKE text, HIDUKE_DISP text)
LANGUAGE sql STABLE AS $$
    SELECT n.hiduke, n.hiduke_disp
    FROM nittei n
    WHERE n.taikaino = p_taikaino::integer
    ORDER BY n.hiduke
$$;

-- One row per heat of the timetable, with its result key KEKKAFLG.
CREATE VIEW timetable_rows AS
    SELECT u.taikaino, u.hiduke, k.syumoku, k.seibetuno, k.kyogino, k.roundno, k.subno,
           u.number, u.kaisi, u.syosyu, u.basyo, k.kyogimei, k.roundmei, u.kumino,
           u.tyakudori, u.rollcall_disp, u.result_disp, u.kumiwake_disp,
           k.taikaino || '-' || k.kyogino || '-' || k.roundno || '-' || k.subno || '-' || k.kumisu
               || '-' || k.syumokukubun || '-' || k.subsyumokukubun || '-' || k.kirokukubun
               || CASE WHEN k.subkirokukubun <> '0' THEN '-' || k.subkirokukubun ELSE '' END AS kekkaflg,
           u.host
    FROM kumi u
    JOIN kyogi k
      ON k.taikaino = u.taikaino AND k.kyogino = u.kyogino AND k.roundno = u.roundno
     AND k.subno = u.subno;

-- @SYUMOKU / @SEIBETUNO are '%' for all, so they are LIKE patterns.
CREATE FUNCTION TimeTableList_smh(p_taikaino text, p_hiduke text, p_syumoku text, p_seibetuno text)
RETURNS TABLE (NUMBER text, KAISI text, SYOSYU text, BASYO text, KYOGIMEI text, ROUNDMEI text,
               KUMINO text, TYAKUDORI text, ROLLCALLFLG text, RESULT text, KUMIWAKEFLG text,
               KEKKAFLG text, HOST text)
LANGUAGE sql STABLE AS $$
    SELECT number, kaisi, syosyu, basyo, kyogimei, roundmei, kumino::text, tyakudori,
           rollcall_disp, result_disp, kumiwake_disp, kekkaflg, host
    FROM timetable_rows
    WHERE taikaino = p_taikaino::integer
      AND hiduke = p_hiduke
      AND syumoku LIKE p_syumoku
      AND seibetuno LIKE p_seibetuno
    ORDER BY number, kaisi, kumino
$$;

CREATE FUNCTION SyumokuBetsuList(p_taikaino text)
RETURNS TABLE (HIDUKE text, NUMBER text, KAISI text, SYOSYU text, BASYO text, KYOGIMEI text,
               ROUNDMEI text, KUMINO text, TYAKUDORI text, ROLLCALLFLG text, RESULT text,
               KUMIWAKEFLG text, KEKKAFLG text, HOST text)
LANGUAGE sql STABLE AS $$
    SELECT hiduke, number, kaisi, syosyu, basyo, kyogimei, roundmei, kumino::text, tyakudori,
           rollcall_disp, result_disp, kumiwake_disp, kekkaflg, host
    FROM timetable_rows
    WHERE taikaino = p_taikaino::integer
    ORDER BY syumoku, seibetuno, kyogino, roundno, subno, kumino
$$;

-- ---------------------------------------------------------------------------------------------
-- Track (JsonResultTrackA / JsonResultTrackB)
-- ---------------------------------------------------------------------------------------------

-- @KYOGISYAFLG '0' athletes / '1' relay teams. @SORTFLG '1': by place (no place last, then lane),
-- '2': by lane.
CREATE FUNCTION ResultTrackList(p_taikaino text, p_kyogino text, p_roundno text, p_subno text,
                                p_kumino integer, p_kyogisyaflg text, p_syumokukubun text,
                                p_subsyumokukubun text, p_subkirokukubun text, p_sortflg text)
RETURNS TABLE (KYOGIFLG text, KINOUFLG text, ROLLCALLFLG text, KHOST text, RHOST text,
               KUMIWAKEFLG text, LANE integer, NUMBER text, KYOGISYAMEI text, SYOZOKUMEI text,
               KIROKU text, JYUNI integer, RCOMMENT text, PLUS text, EXTEND3 text, EXTEND5 text,
               SEINEN text, GAKUNEN text)
LANGUAGE sql STABLE AS $$
    SELECT u.kyogiflg, u.kinouflg, u.rollcallflg, u.khost, u.rhost, u.kumiwakeflg,
           e.lane, e.number, e.kyogisyamei, e.syozokumei, e.kiroku, e.jyuni, e.rcomment, e.plus,
           e.extend3, e.extend5, e.seinen, e.gakunen
    FROM kekka e
    JOIN kumi u
      ON u.taikaino = e.taikaino AND u.kyogino = e.kyogino AND u.roundno = e.roundno
     AND u.subno = e.subno AND u.kumino = e.kumino
    JOIN kyogi k
      ON k.taikaino = e.taikaino AND k.kyogino = e.kyogino AND k.roundno = e.roundno
     AND k.subno = e.subno
    WHERE e.taikaino = p_taikaino::integer
      AND e.kyogino = p_kyogino::integer
      AND e.roundno = p_roundno::integer
      AND e.subno = p_subno::integer
      AND e.kumino = p_kumino
      AND e.kyogisyaflg = p_kyogisyaflg
      AND k.syumokukubun = p_syumokukubun
      AND k.subsyumokukubun = p_subsyumokukubun
      AND k.subkirokukubun = p_subkirokukubun
    ORDER BY CASE WHEN p_sortflg = '1' THEN e.jyuni END NULLS LAST, e.lane
$$;

-- @SYUMOKUKUBUN is the round's SYUMOKUKUBUN, or its SUBSYUMOKUKUBUN when SYUMOKUKUBUN is '8'.
CREATE FUNCTION ResultTrackLapKiroku(p_taikaino text, p_kyogino text, p_roundno text,
                                     p_subno text, p_kumino integer, p_syumokukubun text)
RETURNS TABLE (LAPNO integer, LAPMEI text, NUMBER text, KIROKU text)
LANGUAGE sql STABLE AS $$
    SELECT l.lapno, l.lapmei, l.number, l.kiroku
    FROM lap_kiroku l
    JOIN kyogi k
      ON k.taikaino = l.taikaino AND k.kyogino = l.kyogino AND k.roundno = l.roundno
     AND k.subno = l.subno
    WHERE l.taikaino = p_taikaino::integer
      AND l.kyogino = p_kyogino::integer
      AND l.roundno = p_roundno::integer
      AND l.subno = p_subno::integer
      AND l.kumino = p_kumino
      AND (k.syumokukubun = p_syumokukubun
           OR (k.syumokukubun = '8' AND k.subsyumokukubun = p_syumokukubun))
    ORDER BY l.lapno
$$;

CREATE FUNCTION TeamMembers(p_taikaino text, p_kyogino text, p_subno text, p_roundno text,
                            p_kumino integer, p_lane text)
RETURNS TABLE (SOUJUN integer, KYOGISYAKANA text, KYOGISYAMEI text, SEIBETU text, GAKUNEN text,
               SYOZOKUMEI text)
LANGUAGE sql STABLE AS $$
    SELECT m.soujun, m.kyogisyakana, m.kyogisyamei, m.seibetu, m.gakunen, m.syozokumei
    FROM team_member m
    WHERE m.taikaino = p_taikaino::integer
      AND m.kyogino = p_kyogino::integer
      AND m.subno = p_subno::integer
      AND m.roundno = p_roundno::integer
      AND m.kumino = p_kumino
      AND m.lane = p_lane::integer
    ORDER BY m.soujun
$$;

-- The events whose all-time records go with this round (read for KIROKUKUBUN '2').
CREATE FUNCTION RekidaKirokuGattai(p_taikaino text, p_kyogino text, p_roundno text, p_subno text)
RETURNS TABLE (KYOGINO integer, KYOGIMEI text)
LANGUAGE sql STABLE AS $$
    SELECT g.gattai_kyogino,
           (SELECT k.kyogimei FROM kyogi k
             WHERE k.taikaino = g.taikaino AND k.kyogino = g.gattai_kyogino
             ORDER BY k.roundno DESC, k.subno LIMIT 1)
    FROM rekidai_gattai g
    WHERE g.taikaino = p_taikaino::integer
      AND g.kyogino = p_kyogino::integer
      AND g.roundno = p_roundno::integer
      AND g.subno = p_subno::integer
    ORDER BY g.gattai_kyogino
$$;

-- ---------------------------------------------------------------------------------------------
-- Field (JsonResultLeapA / JsonResultLeapB / JsonResultThrowing)
-- ---------------------------------------------------------------------------------------------

-- 通過記録 of the round (TUKAKIROKU 0.000 = none; KIROKU: its display text)
CREATE FUNCTION TukaKiroku_smh(p_taikaino text, p_kyogino text, p_roundno text, p_subno text,
                               p_subsyumokukubun text, p_subkirokukubun text)
RETURNS TABLE (TUKAKIROKU numeric(8,3), KIROKU text)
LANGUAGE sql STABLE AS $$
    SELECT k.tukakiroku, k.tukakiroku_disp
    FROM kyogi k
    WHERE k.taikaino = p_taikaino::integer
      AND k.kyogino = p_kyogino::integer
      AND k.roundno = p_roundno::integer
      AND k.subno = p_subno::integer
      AND k.subsyumokukubun = p_subsyumokukubun
      AND k.subkirokukubun = p_subkirokukubun
$$;

-- The same for the horizontal jump and the throw
CREATE FUNCTION TukaKiroku(p_taikaino text, p_kyogino text, p_roundno text, p_subno text,
                           p_subsyumokukubun text, p_subkirokukubun text)
RETURNS TABLE (TUKAKIROKU numeric(8,3), KIROKU text)
LANGUAGE sql STABLE AS $$
    SELECT * FROM TukaKiroku_smh(p_taikaino, p_kyogino, p_roundno, p_subno, p_subsyumokukubun, p_subkirokukubun)
$$;

-- The extra attempt views of a vertical jump (EXTEND1: key sent back as @EXE2FLG, EXTEND2: label)
CREATE FUNCTION ResultJumpOfHeight_Ex2txt_smh(p_taikaino text, p_kyogino text, p_roundno text,
                                              p_subno text)
RETURNS TABLE (EXTEND1 text, EXTEND2 text)
LANGUAGE sql STABLE AS $$
    SELECT o.exe2flg, o.exe2mei
    FROM sigi_option o
    WHERE o.taikaino = p_taikaino::integer
      AND o.kyogino = p_kyogino::integer
      AND o.roundno = p_roundno::integer
      AND o.subno = p_subno::integer
    ORDER BY o.exe2flg
$$;

-- State codes of a vertical-jump heat
CREATE FUNCTION ResultJumpOfHeight_Kinouflg(p_taikaino text, p_kyogino text, p_roundno text,
                                            p_subno text, p_kumino integer, p_syumokukubun text)
RETURNS TABLE (KYOGIFLG text, KINOUFLG text, ROLLCALLFLG text, KHOST text, RHOST text,
               KUMIWAKEFLG text)
LANGUAGE sql STABLE AS $$
    SELECT u.kyogiflg, u.kinouflg, u.rollcallflg, u.khost, u.rhost, u.kumiwakeflg
    FROM kumi u
    JOIN kyogi k
      ON k.taikaino = u.taikaino AND k.kyogino = u.kyogino AND k.roundno = u.roundno
     AND k.subno = u.subno
    WHERE u.taikaino = p_taikaino::integer
      AND u.kyogino = p_kyogino::integer
      AND u.roundno = p_roundno::integer
      AND u.subno = p_subno::integer
      AND u.kumino = p_kumino
      AND k.syumokukubun = p_syumokukubun
$$;

-- Number of attempts of the heat in view @EXE2FLG (> 0: the view is shown for the heat)
CREATE FUNCTION ResultJumpOfHeight_Result_smh(p_taikaino text, p_kyogino text, p_roundno text,
                                              p_subno text, p_kumino integer, p_exe2flg text)
RETURNS TABLE (CNT integer)
LANGUAGE sql STABLE AS $$
    SELECT count(*)::integer
    FROM sigi s
    WHERE s.taikaino = p_taikaino::integer
      AND s.kyogino = p_kyogino::integer
      AND s.roundno = p_roundno::integer
      AND s.subno = p_subno::integer
      AND s.kumino = p_kumino
      AND s.exe2flg = p_exe2flg
$$;

-- Bar heights of the heat in view @EXE2FLG, in order
CREATE FUNCTION SigVal_smh(p_taikaino text, p_kyogino text, p_roundno text, p_subno text,
                           p_kumino integer, p_syumokukubun text, p_exe2flg text)
RETURNS TABLE (SEQ integer, SIGIVAL text)
LANGUAGE sql STABLE AS $$
    SELECT h.seq, h.sigival
    FROM sigi_height h
    JOIN kyogi k
      ON k.taikaino = h.taikaino AND k.kyogino = h.kyogino AND k.roundno = h.roundno
     AND k.subno = h.subno
    WHERE h.taikaino = p_taikaino::integer
      AND h.kyogino = p_kyogino::integer
      AND h.roundno = p_roundno::integer
      AND h.subno = p_subno::integer
      AND h.kumino = p_kumino
      AND k.syumokukubun = p_syumokukubun
      AND h.exe2flg = p_exe2flg
    ORDER BY h.seq
$$;

-- Athletes of a vertical-jump heat. @SIGIFINDFIG '1': only those with attempts in view
-- @EXE2FLG ('0': everyone). @SORTFLG '1': by place (no place last, then order of trial),
-- '2': by order of trial.
CREATE FUNCTION ResultJumpOfHeight_Juni_smh(p_taikaino text, p_kyogino text, p_roundno text,
                                            p_subno text, p_kumino integer, p_exe2flg text,
                                            p_sigifindfig text, p_sortflg text)
RETURNS TABLE (JYUNI integer, LANE integer, NUMBER text)
LANGUAGE sql STABLE AS $$
    SELECT e.jyuni, e.lane, e.number
    FROM kekka e
    WHERE e.taikaino = p_taikaino::integer
      AND e.kyogino = p_kyogino::integer
      AND e.roundno = p_roundno::integer
      AND e.subno = p_subno::integer
      AND e.kumino = p_kumino
      AND (p_sigifindfig = '0'
           OR EXISTS (SELECT 1 FROM sigi s
                       WHERE s.taikaino = e.taikaino AND s.kyogino = e.kyogino
                         AND s.roundno = e.roundno AND s.subno = e.subno
                         AND s.kumino = e.kumino AND s.lane = e.lane
                         AND s.exe2flg = p_exe2flg))
    ORDER BY CASE WHEN p_sortflg = '1' THEN e.jyuni END NULLS LAST, e.lane
$$;

-- One athlete of a vertical-jump heat: one row per bar height of view @EXE2FLG (in order), with
-- the marks at that height in EXTEND1 ('' when not attempted); one row with EXTEND1 NULL when the
-- heat has no heights. @SIGIFINDFIG '1': no rows unless the athlete has attempts in that view.
CREATE FUNCTION ResultJumpOfHeight_smh(p_taikaino text, p_kyogino text, p_roundno text,
                                       p_subno text, p_kumino integer, p_lane text,
                                       p_syumokukubun text, p_exe2flg text, p_sigifindfig text)
RETURNS TABLE (SEQ integer, EXTEND1 text, NUMBER text, KYOGISYAMEI text, SYOZOKUMEI text,
               KIROKU text, JYUNI integer, RCOMMENT text, EXTEND3 text, SEINEN text,
               GAKUNEN text)
LANGUAGE sql STABLE AS $$
    SELECT h.seq,
           CASE WHEN h.seq IS NOT NULL THEN coalesce(s.kiroku, '') END,
           e.number, e.kyogisyamei, e.syozokumei, e.kiroku, e.jyuni, e.rcomment, e.extend3,
           e.seinen, e.gakunen
    FROM kekka e
    JOIN kyogi k
      ON k.taikaino = e.taikaino AND k.kyogino = e.kyogino AND k.roundno = e.roundno
     AND k.subno = e.subno
    LEFT JOIN sigi_height h
      ON h.taikaino = e.taikaino AND h.kyogino = e.kyogino AND h.roundno = e.roundno
     AND h.subno = e.subno AND h.kumino = e.kumino AND h.exe2flg = p_exe2flg
    LEFT JOIN sigi s
      ON s.taikaino = e.taikaino AND s.kyogino = e.kyogino AND s.roundno = e.roundno
     AND s.subno = e.subno AND s.kumino = e.kumino AND s.lane = e.lane
     AND s.exe2flg = p_exe2flg AND s.seq = h.seq
    WHERE e.taikaino = p_taikaino::integer
      AND e.kyogino = p_kyogino::integer
      AND e.roundno = p_roundno::integer
      AND e.subno = p_subno::integer
      AND e.kumino = p_kumino
      AND e.lane = p_lane::integer
      AND k.syumokukubun = p_syumokukubun
      AND (p_sigifindfig = '0'
           OR EXISTS (SELECT 1 FROM sigi x
                       WHERE x.taikaino = e.taikaino AND x.kyogino = e.kyogino
                         AND x.roundno = e.roundno AND x.subno = e.subno
                         AND x.kumino = e.kumino AND x.lane = e.lane
                         AND x.exe2flg = p_exe2flg))
    ORDER BY h.seq
$$;

-- Horizontal jump / throw heat: trials 1..6 in the columns "1".."6" and the best mark RKIROKU.
-- @SORTFLG '1': by place (no place last, then order of trial), '2': by order of trial.
CREATE FUNCTION ResultThrowList(p_taikaino text, p_kyogino text, p_roundno text, p_subno text,
                                p_kumino integer, p_kyogisyaflg text, p_syumokukubun text,
                                p_subsyumokukubun text, p_subkirokukubun text, p_sortflg text)
RETURNS TABLE (KYOGIFLG text, KINOUFLG text, ROLLCALLFLG text, KHOST text, RHOST text,
               KUMIWAKEFLG text, LANE integer, NUMBER text, KYOGISYAMEI text, SYOZOKUMEI text,
               "1" text, "2" text, "3" text, "4" text, "5" text, "6" text, RKIROKU text,
               JYUNI integer, RCOMMENT text, EXTEND3 text, SEINEN text, GAKUNEN text)
LANGUAGE sql STABLE AS $$
    SELECT u.kyogiflg, u.kinouflg, u.rollcallflg, u.khost, u.rhost, u.kumiwakeflg,
           e.lane, e.number, e.kyogisyamei, e.syozokumei,
           coalesce(t.s1, ''), coalesce(t.s2, ''), coalesce(t.s3, ''),
           coalesce(t.s4, ''), coalesce(t.s5, ''), coalesce(t.s6, ''),
           e.kiroku, e.jyuni, e.rcomment, e.extend3, e.seinen, e.gakunen
    FROM kekka e
    JOIN kumi u
      ON u.taikaino = e.taikaino AND u.kyogino = e.kyogino AND u.roundno = e.roundno
     AND u.subno = e.subno AND u.kumino = e.kumino
    JOIN kyogi k
      ON k.taikaino = e.taikaino AND k.kyogino = e.kyogino AND k.roundno = e.roundno
     AND k.subno = e.subno
    LEFT JOIN (SELECT s.taikaino, s.kyogino, s.roundno, s.subno, s.kumino, s.lane,
                      max(s.kiroku) FILTER (WHERE s.seq = 1) AS s1,
                      max(s.kiroku) FILTER (WHERE s.seq = 2) AS s2,
                      max(s.kiroku) FILTER (WHERE s.seq = 3) AS s3,
                      max(s.kiroku) FILTER (WHERE s.seq = 4) AS s4,
                      max(s.kiroku) FILTER (WHERE s.seq = 5) AS s5,
                      max(s.kiroku) FILTER (WHERE s.seq = 6) AS s6
               FROM sigi s
               WHERE s.exe2flg = '0'
               GROUP BY s.taikaino, s.kyogino, s.roundno, s.subno, s.kumino, s.lane) t
      ON t.taikaino = e.taikaino AND t.kyogino = e.kyogino AND t.roundno = e.roundno
     AND t.subno = e.subno AND t.kumino = e.kumino AND t.lane = e.lane
    WHERE e.taikaino = p_taikaino::integer
      AND e.kyogino = p_kyogino::integer
      AND e.roundno = p_roundno::integer
      AND e.subno = p_subno::integer
      AND e.kumino = p_kumino
      AND e.kyogisyaflg = p_kyogisyaflg
      AND k.syumokukubun = p_syumokukubun
      AND k.subsyumokukubun = p_subsyumokukubun
      AND k.subkirokukubun = p_subkirokukubun
    ORDER BY CASE WHEN p_sortflg = '1' THEN e.jyuni END NULLS LAST, e.lane
$$;
