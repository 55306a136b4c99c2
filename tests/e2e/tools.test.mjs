import { test, after } from 'node:test';
import assert from 'node:assert/strict';
import { openPage, closeBrowser, editorReady, mathText } from './helpers.mjs';

after(closeBrowser);

test('Random fills the editor with an expression that solves', async () => {
    const page = await openPage('/expression_to_simplified');
    await editorReady(page);
    await page.click('#random-btn');
    const latex = await page.evaluate(() => JsFunc.GetQuestion());
    assert.match(latex, /^(\\overline\{|\\left\(|\\right\)|[A-D01+{}()])+$/);
    await page.click('#submit-btn');
    await page.waitForSelector('#stepList .step');
    assert.deepEqual(page.errors, []);
});

test('Share gives a link that fills the editor and solves it', async () => {
    const page = await openPage('/');
    await editorReady(page);
    await page.evaluate(() => JsFunc.SetInputText('A\\overline{B}+C'));
    await page.click('#share-btn');
    const link = await page.inputValue('#share-link');
    assert.match(link, /\/\?q=A\*%7BB%7D%2BC$/);

    const opened = await openPage(link.replace(/^https?:\/\/[^/]+/, ''));
    await opened.waitForSelector('#stepList .step', { timeout: 60000 });
    assert.equal(await opened.evaluate(() => JsFunc.GetQuestion()), 'A\\overline{B}+C');
    assert.deepEqual(await mathText(opened, '#answerLocation .step-data'), ['AB―+C']);
});

test('Help steps through the messages both ways', async () => {
    const page = await openPage('/expression_to_kmap');
    await editorReady(page);
    const help = page.locator('.help-btn').first().locator('..');
    assert.match(await help.textContent(), /Help: Press '!' to insert a Not$/);
    await page.click('text=▸');
    assert.match(await help.textContent(), /Help: Press '\+' for an 'OR' gate/);
    await page.click('text=◂');
    await page.click('text=◂');
    assert.match(await help.textContent(), /Help: Select text and press '!' to Not the selection$/);
});

test('on a phone the keypad edits the editor', async () => {
    const page = await openPage('/', {
        userAgent: 'Mozilla/5.0 (iPhone; CPU iPhone OS 17_0 like Mac OS X) AppleWebKit/605.1.15 (KHTML, like Gecko) Mobile/15E148'
    });
    await editorReady(page);
    // A key that took the focus would let the editor close the bracket that '(' opened, so ')' would open one more.
    await page.evaluate(() => document.querySelector('#question textarea').addEventListener('blur', () => { window.editorBlurs = true; }));
    const key = async label => page.locator('.mobile-button', { hasText: label }).first().click();
    for (const label of ['A', '+', '(', 'B', ')', '!', 'C']) await key(label);
    assert.equal(await page.evaluate(() => JsFunc.GetQuestion()), 'A+\\left(B\\right)\\overline{C}');
    await key('←');
    await key('G');
    assert.equal(await page.evaluate(() => JsFunc.GetQuestion()), 'A+\\left(B\\right)\\overline{GC}');
    await key('DEL');
    await key('→');
    await key('→');
    await key('D');
    assert.equal(await page.evaluate(() => JsFunc.GetQuestion()), 'A+\\left(B\\right)\\overline{C}D');
    assert.equal(await page.evaluate(() => window.editorBlurs), undefined);
});
